/*
 * Types a message into a label one step at a time. A bracketed run from '[' to ']' counts as one
 * step, so markup tags appear whole. When the sfx setting is on, a sound plays on about half the
 * steps. The text comes from message, or from localizeKey when message is empty. When typing ends,
 * whether finished or skipped, the BoxCollider is disabled and endAction runs.
 */
using System;
using System.Collections;

using UnityEngine;

using Zenrilin.Support;
using Zenrilin.Util;

public class AutoType : MonoBehaviour
{
    public UILabel label;
    public AudioClip sound;
    public string localizeKey;
    public string message;
    private bool inited = false;
    private bool skip = false;
    /// <summary>
    /// Each step waits one frame plus this many seconds.
    /// </summary>
    public float wordGapTime = 0.05f; //テキストが浮かび上がるぺーーーーーーーーす
		
    public Action endAction;

    void Start()
    {
        if (this.label == null)
        {
            return;
        }

        if (string.IsNullOrEmpty(message))
        {
            message = Localization.Localize(localizeKey);
        }

        this.label.text = string.Empty;
        StartCoroutine(TypeText());
        inited = true;
    }

    // trueからfalse、falseからtrueになったときに呼ばれる
    void OnEnable()
    {
        // inited == true、つまりStart()が２回目以降呼ばれ
        // その時のonEnableで呼ばれる時だけコルーチンTypeTextを実行
        if (inited)
        {
            // Cleared so re-typing after re-enable is not cut short by an earlier skip; message is
            // kept, so the localized text is not looked up again.
            skip = false;
            this.Start();
        }
    }

    IEnumerator TypeText()
    {
        string patternWord = string.Empty;
        // A non-empty patternWord means we are inside a bracket run. Characters pile up until ']'
        // and are then added at once, so "[ff0000]" costs one step.
        foreach (char word in this.message.ToCharArray())
        {
            if (skip)
            {
                break;
            }

            // フォント変更文字の場合
            if (word == '[' || !string.IsNullOrEmpty(patternWord))
            {
                patternWord += word;
                if (word == ']')
                {
                    label.text += patternWord;
                    patternWord = string.Empty;
                    // Integer Random.Range(0, 2) returns 0 or 1, so the sound plays on roughly
                    // half the steps.
                    if (Constant.Configuration("sfx") && UnityEngine.Random.Range(0, 2) == 0)
                    {
                        AudioSource.PlayClipAtPoint(sound, this.gameObject.transform.position);
                    }
                    yield return null;
                    yield return new WaitForSeconds(wordGapTime);
                }
                continue;
            }

            // 通常の文字の場合
            label.text += word;
            if (Constant.Configuration("sfx") && UnityEngine.Random.Range(0, 2) == 0)
            {
                AudioSource.PlayClipAtPoint(sound, this.gameObject.transform.position);
            }
            yield return null;
            yield return new WaitForSeconds(wordGapTime);
        }

        // タップ可能状態の場合、タップ不可能状態にする
        if (this.gameObject.GetComponent<BoxCollider>() != null)
        {
            this.gameObject.GetComponent<BoxCollider>().enabled = false;
        }
        if (endAction != null)
        {
            endAction();
        }
    }

    //すべてのテキストを一瞬で表示する
    public void SkipAndShowAllText()
    {
        StopCoroutine(TypeText());
        // The typing loop sees skip at its next character and breaks, still disabling the collider
        // and running endAction.
        skip = true;
        this.label.text = this.message;

        // タップ不可能状態にする
        this.gameObject.GetComponent<BoxCollider>().enabled = false;
    }
}
