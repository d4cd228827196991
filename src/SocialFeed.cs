/*
 * Polls the server for social feed entries, queues the new ones and shows them one at a time as
 * SocialFeedItem rows under grid. One timer drives it: FetchFeed reschedules itself through Invoke
 * and starts a server fetch on the first tick and on every fetchCounter-th tick after that. Each
 * tick also shows one queued entry. LastFeedKey, kept in PlayerPrefs, holds the highest
 * feedListNum shown, and fetched entries at or below it, or below anything already queued, are
 * dropped. In the main scene rows slide down, fade back in while dragged and open monster info on
 * click; elsewhere colliders are removed and faded rows are destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZeusModel = Zenrilin.Model;
using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;

public class SocialFeed : MonoBehaviour
{
    private const float feedStartTime = 1f;

    public UIDraggablePanel dragPanel;
    public GameObject grid;
    public GameObject socialFeedItemPrefab;
    public AudioClip feedSound;

    SceneType sceneType;
    
    Queue<ZeusModel.Feeds> feedQueue;
    private float feedRepeatTime = 3f;
    private int fetchCounter = 4;

    void Awake()
    {
        feedQueue = new Queue<ZeusModel.Feeds>();
        items = new List<SocialFeedItem>();

        gameObject.SetActive(true);
    }

    IEnumerator Start()
	{
        gameObject.SetActive(true);

        // wait until object becomes active.
        while (!gameObject.activeInHierarchy)
        {
            yield return null;
        }

        switch (Application.loadedLevelName)
            {
            case "main":
                sceneType = SceneType.MAIN;
                break;
            default:
                sceneType = SceneType.ALL;
                break;
        }

        if (sceneType != SceneType.MAIN)
        {
            // Outside the main scene, the colliders present now are destroyed and the server is
            // asked only every 15th tick instead of every 4th.
            ClearBoxColliders();
            fetchCounter = 15;
        }

        var me = SessionUtil.FindPlayer();
        // A player still in the tutorial never starts the timer; a missing player does not stop
        // it.
        if (me != null && me.tutorialStatus != ZeusModel.TutorialStatus.COMPLETE)
        {
            yield break;
        }
        StartInvoke();

	}

    void ClearBoxColliders()
    {
        var colliders  = GetComponentsInChildren<BoxCollider>(true);
        for (int i = 0; i < colliders.Length; i++)
        {
            Destroy(colliders[i]);
            colliders[i] = null;
        }
    }

    void StartInvoke()
    {
        // Invoke names the method as a string, so renaming FetchFeed stops the feed.
        Invoke("FetchFeed", feedStartTime);
    }

    void RepeatInvoke()
    {
        Invoke("FetchFeed", feedRepeatTime);
    }

    void StopInvoke()
    {
        CancelInvoke("FetchFeed");
    }

    string prefKey = "FEED";

    int lastFeedKey;

    int LastFeedKey {
        get {
            // Loads the stored key lazily, and only while the cached value is zero or less.
            if (lastFeedKey <= 0 && PlayerPrefs.HasKey(prefKey))
                lastFeedKey = PlayerPrefs.GetInt(prefKey);

            return lastFeedKey;
        }
        set {
            // The key only rises: with 120 stored, setting 118 is ignored, while 125 is cached,
            // written and saved at once.
            if (value > lastFeedKey) {
                lastFeedKey = value;
                PlayerPrefs.SetInt(prefKey, lastFeedKey);
                PlayerPrefs.Save();
            }
        }
    }

    void FetchFeed()
    {
        // While the object is inactive, the tick only reschedules itself, which keeps the timer
        // alive without fetching or displaying.
        if (!this.gameObject.activeInHierarchy)
        {
            RepeatInvoke();
            return;
        }

        // Mathf.Lerp clamps its fraction, so the next tick comes in 5s with an empty queue, 3.8s
        // with 6 queued, and 2s with 15 or more.
        feedRepeatTime = Mathf.Lerp(5f, 2f, feedQueue.Count / 15f);

        RepeatInvoke();

        // While a fetch is outstanding the tick neither counts nor displays; onLoadFeedComplete
        // shows an entry when the fetch returns.
        if (mFetching)
        {
            return;
        }
        
        // With fetchCounter at 4, fetches start on counted ticks 0, 4, 8 and so on.
        if (mFetchCounting == 0 || mFetchCounting % fetchCounter == 0)
        {
            mFetching = true;
            StartCoroutine(doFetchFeed());
        }

        mFetchCounting++;

        DisplayFeed();
    }

    void DisplayFeed()
    {
        if (!this.gameObject.activeInHierarchy)
        {
            return;
        }
        
        if (feedQueue.Count > 0)
        {
            // The queue is cut to its newest 30 before one is taken, so with 33 queued the 3
            // oldest are discarded and 29 remain after this display.
            while (feedQueue.Count > 30)
            {
                feedQueue.Dequeue();
            }

            Feeds feedItem = feedQueue.Dequeue();

            if (feedItem != null)
            {
                feedItem.sceneType = sceneType;
                StartCoroutine(AddNewFeed(feedItem));
            }
        }
    }

    private void onDragStart()
    {
        if (sceneType != SceneType.MAIN)
            return;

        foreach (var item in items) {
            item.FadeIn();
        }
    }

    private void onDragEnd()
    {
        if (sceneType != SceneType.MAIN)
            return;

        foreach (var item in items) {
            item.SetFadeOutTimer();
        }
    }

    IEnumerator AddNewFeed(Feeds feed)
    {
        yield return null;

        // Trims the rows to 15, oldest first, before adding, so at most 16 rows exist afterwards.
        while (items.Count > 15)
        {
            var item = items[0];
            Destroy(item.gameObject);
            items.RemoveAt(0);
        }

        MoveDownItems();

        SocialFeedItem newItem = AddFeedItem(feed);

        yield break;
    }

    IEnumerator doFetchFeed()
    {
        yield return StartCoroutine(ApiRequestFactory.GetFeedList(sceneType)
            .Send<List<ZeusModel.Feeds>>(
                onLoadFeedComplete, 
                onErrorApi
                ));

        yield break;
    }

    void onLoadFeedComplete(List<ZeusModel.Feeds> result)
    {
        if (feedQueue != null)
        {
            // lastkey is the larger of the stored key and the highest queued number: with 100
            // stored and 101–103 queued, a result of 100–105 adds only 104 and 105.
            int lastkey = LastFeedKey;
            foreach (ZeusModel.Feeds queued in feedQueue) {
                if (queued.feedListNum > lastkey)
                    lastkey = queued.feedListNum;
            }

            // Drops entries already shown or queued and sorts the rest ascending so they queue in
            // server order.
            result.RemoveAll(f => f.feedListNum <= lastkey);
            result.Sort((a, b) => a.feedListNum < b.feedListNum ? -1 : a.feedListNum == b.feedListNum ? 0 : 1);

            foreach (ZeusModel.Feeds feed in result) {
                if (feed.feedListNum > lastkey)
                    lastkey = feed.feedListNum;

                feedQueue.Enqueue(feed);
            }
        }

        // Clearing mFetching lets the next due tick fetch again.
        mFetching = false;

        DisplayFeed();
    }

    List<SocialFeedItem> items;
    int mFetchCounting = 0;
    bool mFetching = false;

    void MoveDownItems()
    {
        if (sceneType != SceneType.MAIN)
            return;
        
        dragPanel.ResetPosition();
        foreach (var item in items)
        {
            item.MoveDown();
        }
    }

    void OnClickFeedItem(ZeusModel.Feeds feed)
    {
        if (sceneType != SceneType.MAIN)
            return;

        // Only entries tied to a monster open anything; the monster is loaded by feedListNum
        // behind a loading popup.
        if (feed != null && feed.monsterNum > 0)
        {
            SceneManager.Instance.Popup("LoadingPopup").ShowProgress<Monster>(
                ApiRequestFactory.GetFeedMonsterInfo(feed.feedListNum), 
                onLoadFeedMonster,
                onErrorApi);
        }
    }

    void OnFadeOutComplete(SocialFeedItem item)
    {
        // In the main scene a faded row stays in items so a drag can fade it back in; elsewhere it
        // is unhooked, removed and destroyed.
        if (sceneType != SceneType.MAIN)
        {
            item.OnDragStart -= onDragStart;
            item.OnDragStop -= onDragEnd;
            item.OnClickFeedItem -= OnClickFeedItem;
            item.OnFadeOutComplete -= OnFadeOutComplete;

            items.Remove(item);
            Destroy(item.gameObject);
            item = null;
        }
    }

    void onLoadFeedMonster(Monster monster)
    {
        if (monster != null)
        {
            SceneManager.Instance.ShowPanel(
                "MonsterInfoPanel", 
                monster, 
                new MonsterInfoPanel.Options() );
        }
    }

    SocialFeedItem AddFeedItem(Feeds feed)
    {
        SocialFeedItem item = NGUITools.AddChild(grid.gameObject, socialFeedItemPrefab).GetComponent<SocialFeedItem>();

        item.Initialize(feed, dragPanel);

        item.OnDragStart += onDragStart;
        item.OnDragStop += onDragEnd;
        item.OnClickFeedItem += OnClickFeedItem;
        item.OnFadeOutComplete += OnFadeOutComplete;

        // The stored key moves forward only when an entry becomes a row, so queued entries that
        // are never shown are not recorded as seen.
        LastFeedKey = feed.feedListNum;

        items.Add(item);
        return item;
    }

    bool onErrorApi(int code, string msg)
    {
        // Resetting mFetching on error lets a later tick try the fetch again.
        mFetching = false;
        return true;
    }
}
