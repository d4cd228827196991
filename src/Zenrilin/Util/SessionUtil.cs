/*
 * Static access to session data: the current player held in Constant.CurrentPlayer, the session id
 * and the daily event. SavePlayer normalizes an incoming player, reloads the inventory when the
 * monster count differs, and stores the player. It then calls every registered change action with
 * the previous and the new player.
 */
using System;
using System.Collections.Generic;
using Zenrilin.Model;
using Zenrilin.Support;
using UnityEngine;
namespace Zenrilin.Util{
    
    public class SessionUtil
        
    {
        /// <summary>
        /// Cached id that FindSID fills from the PlayerPrefs key sid when it is empty.
        /// </summary>
        public static string SessionID;

        private static List<Action<Player,Player>> playerDataChangeActions = new List<Action<Player, Player>>();
        
        public static Player FindPlayer()
        {
            return Constant.CurrentPlayer;
        }

        public static string FindSID()
        {
            // A cached id is returned trimmed; otherwise the stored value is returned and cached
            // as it is.
            string sid = !string.IsNullOrEmpty(SessionID) ? SessionID.Trim() : PlayerPrefs.GetString("sid");
            if(string.IsNullOrEmpty(SessionID))
            {
                SessionID = PlayerPrefs.GetString("sid");
            }

            return sid;
        }

        public static string FindNick()
        {
            Player player = FindPlayer();
            if(player != null)
            {
                return player.nickname;
            }

            return null;
        }
        
        public static void SaveDailyEvent(DailyEvent dailyEvent)
        {
            Constant.dailyEvent = dailyEvent;
        }

        public static void SavePlayer(Player player)
        {
            if (player != null)
            {
                // The nickname arrives as Base64-encoded UTF-8 and is decoded in place, so each
                // Player object should pass through here once, while still encoded.
                player.nickname = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(player.nickname));
                // Before the tutorial is complete, gatcharPoint is overridden. At the GATCHAR step
                // it is 0 in the main scene and 500 elsewhere, and it is 100 at other steps. The
                // DECK step also refills essence.
                if (player.tutorialStatus != TutorialStatus.COMPLETE)
                {
                    if (player.tutorialStatus == TutorialStatus.GATCHAR)
                    {
                        if (Application.loadedLevelName == "main")
                        {
                            player.gatcharPoint = 0;
                        }
                        else
                        {
                            player.gatcharPoint = 500;    
                        }
                        
                    }
                    else
                    {
                        player.gatcharPoint = 100;    
                    }
                
                    if (player.tutorialStatus == TutorialStatus.DECK)
                    {
                        player.essence = player.maxEssence;
                    }
                }

                // Reloads the inventory only when the reported count is non-zero, a loaded
                // inventory exists and its monster count differs.
                if (player.ownedMonsterCount != 0 &&
                    SceneManager.Instance != null && 
                    SceneManager.Instance.Inventory != null)
                {
                    int monsterCount = SceneManager.Instance.Inventory.monsters.Count;
                    if(monsterCount != player.ownedMonsterCount)
                        SceneManager.Instance.LoadInventoryObject();
                }
            }
            // Also runs for a null player: CurrentPlayer becomes null and listeners receive null
            // as the new value.
            Player prev = Constant.CurrentPlayer;
            Constant.CurrentPlayer = player;
            playerDataChangeActions.ForEach((a) => a(prev, player));
        }


        public static void RegisterPlayerDataChangeAction(Action<Model.Player,Model.Player> action)
        {
            playerDataChangeActions.Add(action);
        }

        public static void UnregisterPlayerDataChangeAction(Action<Model.Player,Model.Player> action)
        {
            playerDataChangeActions.Remove(action);
        }
    }
}
