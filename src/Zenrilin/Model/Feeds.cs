using System;

namespace Zenrilin.Model
{
	/// <summary>
	/// One feed item. created is kept as object because the feed's comment says a DateTime field
	/// causes an error during JSON serialization.
	/// </summary>
	public class Feeds
	{
		/// <summary>
		/// 피드 리스트 번호
		/// </summary>
		public int feedListNum;
		
		/// <summary>
		/// 피드사유 리스트 상세보기
		/// </summary>
		public int feedDetailNum;
		
		/// <summary>
		/// 플레이어번호
		/// </summary>
		public int playerNum;
		
		/// <summary>
		/// 몬스터번호
		/// </summary>
		public int monsterNum;
		
		/// <summary>
		/// 테마번호
		/// </summary>
		public int themeNum;
		
		/// <summary>
		/// 스테이지번호
		/// </summary>
		public int stageNum;
		
		/// <summary>
		/// 업적번호
		/// </summary>
		public int achievementNum;
		
		/// <summary>
		/// 업적달성레벨
		/// </summary>
		public int achievementLevel;
		
		/// <summary>
		/// 피드 타입
		/// </summary>
		public string feedType;
		
		/// <summary>
		/// 확인한 씬
		/// </summary>
		public string checkScene;
		
		/// <summary>
		/// 찍어줄씬
		/// </summary>
		public string showScene;
		
		/// <summary>
		/// 친구들 표시 유무
		/// </summary>
		public bool friends;
		
		/// <summary>
		/// 댓글내용
		/// </summary>
		public string comment;
		
		/// <summary>
		/// 생성 일시
		/// </summary>
		public object created; // if real type is DateTime, then will be error on seriarizing as json. 
		
		/// <summary>
		/// 피드 타입 매칭
		/// </summary>
		public SceneType sceneType;		
	}
}
