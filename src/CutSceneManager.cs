/*
 * Plays a theme's intro cutscene: Show loads the prefab named by the theme number from Resources,
 * adds it under the panel, and schedules the move to the stage scene for when its longest one-shot
 * tween ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenrilin.Model;

public class CutSceneManager : PanelBase
{
    Theme theme;

    public AudioClip sceneChangeSound;

    void Awake()
    {

    }

    bool isPlaying = true;
    override public void Show(params object[] param)
    {
        theme = param.Length > 0 ? param[0] as Zenrilin.Model.Theme : null;

        base.Show(param);        

        // With no Theme argument there is nothing to play, so the theme scene loads instead.
        if (theme == null)
        {
            SceneManager.GoToScene("theme");
            return;
        }

        var target = string.Format("CutScene/CutSceneTheme{0}", theme.themeNum);

        GameObject cutscene = Resources.Load<GameObject>(target);
        if (cutscene != null)
        {
            var go = NGUITools.AddChild(gameObject, cutscene);
            go.SetActive(true);

            StartCoroutine(Delay(calculateTweenTime(go)));
        }
    }
    /// <summary>
    /// Plays the transition sound 2.3 s before the tweens end; for example, 5 s of tweens gives a
    /// 2.7 s wait, the sound, 2.3 s more, then the stage.
    /// </summary>
    private IEnumerator Delay(float delay)
    {
        delay -= 2.3f;
        yield return new WaitForSeconds(delay);

        NGUITools.PlaySound(sceneChangeSound);
        yield return new WaitForSeconds(2.3f);
        SceneManager.GoToScene("stage", theme);
    }

    void SkipCutscene()
    {
        if (isPlaying == false)
        {
            SceneManager.GoToScene("stage", theme);
        }
    }

    /// <summary>
    /// Looping tweens never end, so only Once tweens count; with none it returns 0.
    /// </summary>
    private float calculateTweenTime(GameObject go)
    {
        float maxTime = 0.0f;

        foreach (UITweener tween in go.GetComponentsInChildren<UITweener>(true))
        {
            if (tween.style == UITweener.Style.Once)
            {
                float tweenTime = tween.delay + tween.duration;
                if (tweenTime > maxTime)
                {
                    maxTime = tweenTime;
                }
            }
        }

        return maxTime;
    }
}
