/*
 * Caches the player's VIP data in the shared Constant.clientVIPInformation and refreshes it
 * through coroutines that call server endpoints and store each result in one field.
 * UpdateInformation runs the four per-field updates one after another on SceneManager.Instance,
 * each waiting for the previous request to finish. SoftUpdate passes forced false, so only fields
 * that are still null are fetched, while ForceUpdate refetches all four. GetRemainCount then reads
 * the cached fields on an instance to report how much of a given VIP benefit remains, returning 0
 * when the data it needs is missing. ClearVipInfo drops the cache so the next update starts over.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Zenrilin.Support;


public class ClientVIPInformation
{
	/// <summary>
	/// 플레이어 VIP 등급
	/// </summary>
	public int playerVipLevel;
		
	/// <summary>
	/// VIP 보상, 등급 정보
	/// </summary>
	public VIPInfo vipGiftInfo;
	
	/// <summary>
	/// VIP 회차 정보
	/// </summary>
	public List<VIPRetention> vipRetention;
	
	/// <summary>
	/// VIP 무료 정보
	/// </summary>
	public VIPFree vipFree;
	
	/// <summary>
	/// VIP 무료 정보
	/// </summary>
	public VIPDaily vipDaily;
	
	
	/// <summary>
	/// VIP 관련 업데이트 (기본적으로 도감이 아니면 다시 서버에서 불러오지 않는다)
	/// </summary>
	/// <returns>The information.</returns>
	public static IEnumerator SoftUpdate()
	{
		// UpdateInformation itself does not check SceneManager.Instance, so this guard keeps the
		// chain from starting when there is no scene manager.
		if( SceneManager.Instance != null ) {
			yield return SceneManager.Instance.StartCoroutine(UpdateInformation());	
		}
	}
	
	/// <summary>
	/// VIP 관련 업데이트 (강제로 다시 서버에서 불러온다)
	/// </summary>
	/// <returns></returns>
	public static IEnumerator ForceUpdate()
	{
		if( SceneManager.Instance != null ) {
			yield return SceneManager.Instance.StartCoroutine(UpdateInformation(true));	
		}
	}
	
	
	
	
	
	
	
	/// <summary>
	/// VIP 일일 정보 업데이트
	/// </summary>
	/// <returns>The daily.</returns>
	public static IEnumerator UpdateDaily(bool forced = false)
	{
		// With no cached object yet, one is created and forced is raised, so the first call after
		// startup or after ClearVipInfo always sends the request, even when the caller passed
		// false.
		if (Constant.clientVIPInformation == null) {
			Constant.clientVIPInformation = new ClientVIPInformation();
			forced = true;
		}
		
		if ( Constant.clientVIPInformation.vipDaily == null || forced == true ) {
			// Send<T> runs the callback only for result code 200, so after a failed request
			// vipDaily keeps its previous value, and a field that is still null is requested again
			// on the next non-forced update. Passing null as the error handler leaves failures to
			// the default API error processing.
			yield return SceneManager.Instance.StartCoroutine(ApiRequestFactory.VipDaily().Send<VIPDaily>(
				(VIPDaily r)=>{
					Constant.clientVIPInformation.vipDaily = r;	
				}, null
			));	
		}
	}
	
	
	/// <summary>
	/// 회차 정보 업데이트
	/// </summary>
	/// <returns>The retention.</returns>
	public static IEnumerator UpdateRetention(bool forced = false)
	{
		if (Constant.clientVIPInformation == null) {
			Constant.clientVIPInformation = new ClientVIPInformation();
			forced = true;
		}
		
		if ( Constant.clientVIPInformation.vipRetention == null || forced == true ) {
			yield return SceneManager.Instance.StartCoroutine(ApiRequestFactory.VipRetention().Send<List<VIPRetention>>(
				(List<VIPRetention> r)=>{
					Constant.clientVIPInformation.vipRetention = r;	
				}, null
			));	
		}
	}
	
	
	/// <summary>
	/// 공짜 정보 업데이트
	/// </summary>
	/// <returns>The free.</returns>
	public static IEnumerator UpdateFree( bool forced = false )
	{
		if (Constant.clientVIPInformation == null) {
			Constant.clientVIPInformation = new ClientVIPInformation();
			forced = true;
		}
		
		if ( Constant.clientVIPInformation.vipFree == null || forced == true ) {
			yield return SceneManager.Instance.StartCoroutine(ApiRequestFactory.VipFree().Send<VIPFree>(
				(VIPFree r)=>{
					Constant.clientVIPInformation.vipFree = r;	
				}, null
			));	
		}
	}
	
	
	/// <summary>
	/// VIP 등급 관련 정보 업데이트
	/// </summary>
	/// <returns>The VIP info.</returns>
	public static IEnumerator UpdateVIPInfo( bool forced = false)
	{
		// Inside UpdateInformation this method runs first, so it is the one that normally creates
		// the cached object; the later updates then find it and keep the caller's forced value.
		if (Constant.clientVIPInformation == null) {
			Constant.clientVIPInformation = new ClientVIPInformation();
			forced = true;
		}
		
		
		// Unlike the other three updates, this one does nothing without a SceneManager instance,
		// so vipGiftInfo and playerVipLevel stay untouched.
		if( SceneManager.Instance ) {
			
			if( Constant.clientVIPInformation.vipGiftInfo == null || forced ) {
			
			
				yield return SceneManager.Instance.StartCoroutine(ApiRequestFactory.VipInfo().Send<VIPInfo>(
					(VIPInfo r)=>{
						Constant.clientVIPInformation.vipGiftInfo = r;	
					}, null
				));	
				
				// Runs after the request coroutine finishes; if the request failed, vipGiftInfo
				// can still be null here and playerVipLevel keeps its old value.
				if( Constant.clientVIPInformation.vipGiftInfo != null ) {
					Constant.clientVIPInformation.playerVipLevel = Constant.clientVIPInformation.vipGiftInfo.vipLevel;
				}
			
			}
		
			
		}
	}
	
	
	/// <summary>
	/// VIP 관련 정보를 업데이트 합니다.
	/// </summary>
	/// <returns>The information.</returns>
	/// <param name="forced">If set to <c>true</c> forced.</param>
	public static IEnumerator UpdateInformation(bool forced = false)
	{
		// Each yield waits for the previous coroutine to finish, so the four requests go out one
		// at a time and never in parallel.
		yield return SceneManager.Instance.StartCoroutine(UpdateVIPInfo(forced));
		yield return SceneManager.Instance.StartCoroutine(UpdateDaily(forced));
		yield return SceneManager.Instance.StartCoroutine(UpdateRetention(forced));
		yield return SceneManager.Instance.StartCoroutine(UpdateFree(forced));
	}
	
	
	/// <summary>
	/// VIP 등급 혜택의 경우 남은 횟수
	/// </summary>
	/// <param name="type">Type.</param>
	public int GetRemainCount( VIP_GIFT_TYPE type)
	{
		// Every case answers from cached data only and never fetches anything. A missing object,
		// an unmatched level or an unlisted type all yield 0, so 0 also covers data that has not
		// been loaded yet.
		switch( type ) {
			
			
			case VIP_GIFT_TYPE.VIP_GIFT_BAIT:
				return vipDaily == null ? 0 : vipDaily.giveBait;
				
			
			case VIP_GIFT_TYPE.VIP_GIFT_FREE_RETRY:
				return vipFree == null ? 0 : vipFree.retryCount;
				
				
				
			case VIP_GIFT_TYPE.VIP_GIFT_FREE_RAID:
				return vipFree == null ? 0 : vipFree.raidFreeJoin;
				
				
			case VIP_GIFT_TYPE.VIP_GIFT_RAID_SHORT_WAIT:
				if(vipRetention != null && vipGiftInfo != null) {
					// Per-level rows are matched against vipGiftInfo.vipLevel, not playerVipLevel.
					// List.Find returns the first match or null, so a level with no row falls
					// through to 0.
					VIPRetention vipRetentionInfo = vipRetention.Find( (VIPRetention o) => {
						return o.vipLevel == vipGiftInfo.vipLevel;
					});
					if( vipRetentionInfo != null ) {
						return vipRetentionInfo.raidWaitTime;
					}
				}
				return 0;
				
			case VIP_GIFT_TYPE.VIP_GIFT_TUNE_COUNT:
				return vipDaily == null ? 0 : vipDaily.freeTune;
			
			case VIP_GIFT_TYPE.VIP_GIFT_ESSENCE_COUNT:
				return vipDaily == null ? 0 : vipDaily.freeEssence;
				
			case VIP_GIFT_TYPE.VIP_GIFT_GROW_BONUS:
				return vipDaily == null ? 0 : vipDaily.growBonus;
				
				
			case VIP_GIFT_TYPE.VIP_GIFT_UPGRADE_DISCOUNT:
				return vipFree == null ? 0 : vipFree.premiumGrow;
				
			case VIP_GIFT_TYPE.VIP_GIFT_FREE_EXP:
				
				if( vipGiftInfo != null && vipGiftInfo.vipGift != null) {
					// This uses the same level lookup, this time in vipGiftInfo.vipGift: the first
					// entry whose vipLevel equals the current level supplies the value.
					VipGift vipGift = vipGiftInfo.vipGift.Find( (VipGift o) => {
						return o.vipLevel == vipGiftInfo.vipLevel;
					});
					
					if( vipGift != null ) {
						return vipGift.addXpPoint;
					}
				}
				return 0;
				
			
			case VIP_GIFT_TYPE.VIP_GIFT_FREE_ITEM_SHIELD:
				return vipFree == null ? 0 : vipFree.freeShield;
								
			
			
			case VIP_GIFT_TYPE.VIP_GIFT_GACHA_BONUS:
			
				if( vipGiftInfo != null && vipGiftInfo.vipGift != null) {
					VipGift vipGift = vipGiftInfo.vipGift.Find( (VipGift o) => {
						return o.vipLevel == vipGiftInfo.vipLevel;
					});
					
					if( vipGift != null ) {
						return vipGift.gatcharMileagePoint;
					}
				}
				return 0;
				
			
			
			case VIP_GIFT_TYPE.VIP_GIFT_FREE_MONSTER:
				if( vipGiftInfo != null && vipGiftInfo.vipGift != null) {
					VipGift vipGift = vipGiftInfo.vipGift.Find( (VipGift o) => {
						return o.vipLevel == vipGiftInfo.vipLevel;
					});
					
					if( vipGift != null ) {
						// The free monster and free gem benefits count list entries instead of
						// reading a number. A gift whose monsterNums holds three entries yields 3,
						// and a null list yields 0.
						return vipGift.monsterNums == null ? 0 : vipGift.monsterNums.Count;
					}	
				}
			
				return 0;
			
			
			case VIP_GIFT_TYPE.VIP_GIFT_FREE_GEM:	
				if( vipGiftInfo != null && vipGiftInfo.vipGift != null) {
					VipGift vipGift = vipGiftInfo.vipGift.Find( (VipGift o) => {
						return o.vipLevel == vipGiftInfo.vipLevel;
					});
					
					if( vipGift != null ) {
						return vipGift.gemNums == null ? 0 : vipGift.gemNums.Count;
					}	
				}
			
				return 0;
				
			
			case VIP_GIFT_TYPE.VIP_GIFT_FREE_ITEM_AUTO:
				return vipFree == null ? 0 : vipFree.freeAutoCombat;
				
			
			
			
			case VIP_GIFT_TYPE.VIP_GIFT_TOWER_FREE_RETRY:
				return vipFree == null ? 0 : vipFree.freeHoleRetry;
				
			
			case VIP_GIFT_TYPE.VIP_GIFT_TOWER_FREE_RECOMBAT:
				return vipFree == null ? 0 : vipFree.freeHoleSameMonster;
				
			
			case VIP_GIFT_TYPE.VIP_GIFT_TOWER_FREE_COMBAT:
				return vipFree == null ? 0 : vipFree.freeHoleJoin;
				
			
			
			case VIP_GIFT_TYPE.VIP_GIFT_TOWER_MAX:
			
			
				if(vipRetention != null && vipGiftInfo != null) {
					VIPRetention vipRetentionInfo = vipRetention.Find( (VIPRetention o) => {
						return o.vipLevel == vipGiftInfo.vipLevel;
					});
					if( vipRetentionInfo != null ) {
						// Any holeJoinMax below 6 is reported as 5. Stored values of 0, 3 or 5 all
						// return 5, while 6 and above pass through unchanged.
						return vipRetentionInfo.holeJoinMax < 6 ? 5 : vipRetentionInfo.holeJoinMax;
					}
				}
				return 0;
				
			
			
			case VIP_GIFT_TYPE.VIP_GIFT_FREE_FATHER:
				return vipDaily == null ? 0 : vipDaily.fatherHelp;
				
			case VIP_GIFT_TYPE.VIP_GIFT_FREE_DAILY_BONUS:
				if( vipGiftInfo != null && vipGiftInfo.vipGift != null) {
					VipGift vipGift = vipGiftInfo.vipGift.Find( (VipGift o) => {
						return o.vipLevel == vipGiftInfo.vipLevel;
					});
					
					if( vipGift != null ) {
						return vipGift.luckyChanceCount;
					}
				}
				return 0;
			
			default:
				return 0;
		}
	}
	
	
	
	/// <summary>
	/// 보유한 vip 정보를 삭제합니다 (로그아웃시)
	/// </summary>
	public static void ClearVipInfo()
	{
		// Only the shared reference is dropped, and instances already held elsewhere keep their
		// data. The next Update call sees null, builds a fresh object and forces a refetch.
		Constant.clientVIPInformation = null;
	}
}
