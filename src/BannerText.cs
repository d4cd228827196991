/*
 * Popup that spells out a banner one letter at a time and then destroys itself. ShowBanner clones
 * a hidden child named Letter into the grid once per non-space character, lays the grid out and
 * starts PlayAnimation, which reveals each letter with its scale tween. In the fail style the
 * background stays hidden, voice clips play, "Child" objects fade and the letters slide down
 * before a one-second hold. Otherwise the banner holds for two seconds. onFinishAnimation runs
 * just before destruction.
 */
using UnityEngine;
using System;
using System.Collections;

public class BannerText : CommonPopup
{
    public float delay = 0.2f;
    public ZeusUIGrid grid;

    public GameObject bgLayer;

    public UnityEngine.Color failLabelColor;

    public AudioClip failVoiceEffect1;
    public AudioClip failVoiceEffect2;

    private string message;

    public Action onFinishAnimation;

    private GameObject letterPrefab;

    private bool fail;

    void Awake()
    {
        // Fixed 50-unit spacing for each letter cell.
        grid.cellWidth = 50;
    }

    public BannerText ShowBanner(string text, bool fail = false)
    {
        this.message = text;
        this.fail = fail;

        this.bgLayer.SetActive(!this.fail);

        if (this.letterPrefab == null)
        {
            // Searches direct children only. The template is cached and set inactive so it never
            // renders itself.
            Transform letter = this.transform.FindChild("Letter");
            if (letter == null)
            {
                throw new UnityException("Child object named 'Letter' must be exists.");
            }
            this.letterPrefab = letter.gameObject;
            this.letterPrefab.SetActive(false);
        }

        Char ch;
        foreach (Char c in this.message)
        {
            ch = c;
            // Spaces get no cell, so "GAME OVER" lays out 8 letters with no gap between the words.
            if (ch == ' ')
            {
                continue;
            }
            GameObject go = NGUITools.AddChild(this.grid.gameObject, this.letterPrefab) as GameObject;
            UILabel label = go.GetComponentsInChildren<UILabel>(true)[0];
            TweenScale tw = go.GetComponentsInChildren<TweenScale>(true)[0];

            if (label == null || tw == null)
            {
                throw new UnityException("no child components.");
            }

            // The label and tween start off, so nothing shows until PlayAnimation enables each
            // letter in turn.
            label.gameObject.SetActive(false);
            label.text = ch.ToString();
            tw.enabled = false;

            go.SetActive(true);
        }

        Destroy(this.letterPrefab);

        this.grid.Reposition();
        this.gameObject.SetActive(true);

        StartCoroutine(this.PlayAnimation());

        return this;
    }

    private IEnumerator PlayAnimation()
    {
        if (this.fail && this.failVoiceEffect1 != null)
        {
            NGUITools.PlaySound(this.failVoiceEffect1);
        }

        for (int i = 0; i < this.grid.transform.childCount; i++)
        {
            GameObject go = this.grid.transform.GetChild(i).gameObject;
            UILabel label = go.GetComponentsInChildren<UILabel>(true)[0];
            TweenScale tw = go.GetComponentsInChildren<TweenScale>(true)[0];

            if (label == null || tw == null)
            {
                throw new UnityException("no child components.");
            }

            label.gameObject.SetActive(true);
            tw.Play(true);
            //1文字ごとに表示するほうがかっこいい & 読みやすいので。
            if (!string.IsNullOrEmpty(label.text.Trim()))
            {
                // The gap between letters is the delay field in the essenceDungeonIngame scene and
                // 0.15 s elsewhere; blank letters add no wait.
                yield return new WaitForSeconds(Application.loadedLevelName == "essenceDungeonIngame" ? delay : 0.15f);
            }
        }

        if (this.fail)
        {
            // 赤
            if (failVoiceEffect2 != null)
            {
                NGUITools.PlaySound(failVoiceEffect2);
            }

            // すべての文字を赤くします。
            for (int i = 0; i < this.transform.childCount; i++)
            {
                GameObject go = transform.GetChild(i).gameObject;
                // Only direct children of this object named "Child" have their TweenAlpha played.
                if (go.name == "Child")
                {
                    TweenAlpha twA = go.GetComponent<TweenAlpha>();
                    twA.Play(true);
                }
            }

            // 少し下がってから出なくなる
            for (int i = 0; i < this.grid.transform.childCount; i++)
            {
                GameObject go = this.grid.transform.GetChild(i).gameObject;
                TweenPosition tw = go.GetComponentsInChildren<TweenPosition>(true)[0];

                if (tw == null)
                {
                    throw new UnityException("no child components.");
                }

                // Moves from the current spot to the tween's configured y, keeping x and z: a
                // letter at (100, 0) with to.y of -30 ends at (100, -30).
                tw.from = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y, go.transform.localPosition.z);
                tw.to = new Vector3(go.transform.localPosition.x, tw.to.y, go.transform.localPosition.z);
                tw.Play(true);
                // Letters start falling 0.1 s apart.
                yield return new WaitForSeconds(0.1f);
            }
            yield return new WaitForSeconds(1f);
        }
        else
        {
            yield return new WaitForSeconds(2f);
        }
        if (this.onFinishAnimation != null)
        {
            this.onFinishAnimation();
        }
        Destroy(this.gameObject);
        yield return null;
    }
}
