/*
 * Keeps only the backgrounds whose tier equals the player's tier and destroys the rest on Awake.
 * The tier is 0 when there is no player or the tutorial is unfinished. The upgrade click goes to
 * the myinfo scene.
 */
using Zenrilin.Model;
using UnityEngine;
using System;

using Zenrilin.Util;

public class BackgroundManager : MonoBehaviour
{
    public Background[] backgrounds;

    private int playerTier;

    void Awake()
    {
        Player player = SessionUtil.FindPlayer();
		playerTier = player == null ? 0 : player.tier;

		// チュートリアル中は強制的にTier0
        if (player != null && player.tutorialStatus != TutorialStatus.COMPLETE)
        {
            playerTier = 0;
        }

        foreach (Background b in backgrounds)
        {
            NGUITools.SetActive(b.bg, b.tier == playerTier);

            // 表示しないほうは廃棄する
            if (b.tier != playerTier)
            {
                NGUITools.Destroy(b.bg);
            }
        }
    }

    void OnClickUpgrade()
    {
        if (SceneManager.Instance != null)
        {
            SceneManager.Instance.GoToScene("myinfo", null);
        }
    }

    [Serializable]
    public class Background
    {
        /// <summary>
        /// Compared with playerTier; every entry with a matching tier stays.
        /// </summary>
        public int tier;
        public GameObject bg;
    }
}
