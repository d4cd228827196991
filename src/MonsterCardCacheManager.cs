/*
 * Keeps card images on local storage and fetches missing ones one at a time from a fixed server.
 * DownloadMonsterCard adds a card to a shared queue, unless it is already on disk or already
 * queued, and then starts the downloader if it is idle. StartDownload always takes the head of the
 * queue. When a finished URL matches a queued entry, the completion handler either moves the
 * temporary file into the cache directory and runs the card's callbacks or drops the entry, then
 * returns to WAITING and pulls the next card. A download error empties the whole queue and shows
 * at most one popup at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;


/// <summary>
/// One queued download: which card it is, the URL it is fetched from, the file name it gets in the
/// cache, and the callbacks to run with MonsterNum once it is stored.
/// </summary>
public class MonsterCardCache
{
    public int MonsterNum;
    public CardType MonsterCardType; //카드 타입
    public DownloadPriority Priority;
    public string url;//다운로드 서버 주소
    public string filename;//카드 파일 이름
    /// <summary>
    /// Several callers can wait on the same card, so QueueMonsterCard appends each distinct
    /// delegate here instead of queueing the card a second time.
    /// </summary>
    public List<Action<int>> callback = new List<Action<int>>();

    public enum DownloadPriority
    {
        URGENT,
        NORMAL,
        BACKGROUND,
    }

    /// <summary>
    /// The LARGE_MONSTER names are aliases that share the values of NORMAL and AWAKEN, so they map
    /// to the same cached files.
    /// </summary>
    public enum CardType
    {
        NORMAL,
        AWAKEN,
        LARGE_MONSTER = NORMAL,
        LARGE_MONSTER_AWAKEN = AWAKEN,
    } //타입
}


//@@@@@@@@@@@@@@@@  캐쉬매니저 본체  @@@@@@@@@@@@@@@@@@@@@@@@@@@

public static class MonsterCardCacheManager
{

    private const string CacheServerURL = "http://cards.example/3a0bbadf61a7dfa0/2014/1016/";
    /// <summary>
    /// Finished cards live under the persistent data path, while downloads land under the temporary
    /// cache path and are moved over only after the size check. BaseDirectory is a const, so its
    /// value is already available here even though it is declared below.
    /// </summary>
    private static readonly string CacheDirectory = Path.Combine(Application.persistentDataPath, BaseDirectory);
    private static readonly string TempDirectory = Path.Combine(Application.temporaryCachePath, BaseDirectory);
    private const string BaseDirectory = "mediumCard/";

    /// <summary>
    /// StartDownload proceeds only from WAITING, so this class has at most one request in flight;
    /// DOWNLOADING marks that request until a handler resets the state.
    /// </summary>
    private enum DownloadState
    {
        ALL_CARD_DOWNLOADED,
        WAITING,
        DOWNLOADING,
        URGENT_DOWNLOADING,
    }
    private const int MAX_MONSTER_NUM = 165;


    private static DownloadState downloadState = DownloadState.WAITING;
    /// <summary>
    /// The entry handed to FileDownloader by the last StartDownload, or null when the queue was
    /// empty.
    /// </summary>
    private static MonsterCardCache monsterCardLastDownloaded = null;
    /// <summary>
    /// Pending cards in request order. An entry stays at the head while it downloads and is removed
    /// by the completion handler, or the whole list is cleared on an error.
    /// </summary>
    private static List<MonsterCardCache> downloadQueue = new List<MonsterCardCache>();
    /// <summary>
    /// Set while the error popup is showing so that repeated failures don't stack popups; the
    /// popup's close callback clears it.
    /// </summary>
    private static bool isPopupOpened = false;

    /// <summary>
    /// Checks only that a file with the card's name exists in the cache directory, whatever its
    /// contents, and logs each miss.
    /// </summary>
    public static bool IsCached(int monsterNum, MonsterCardCache.CardType cardType)
    {
        var filepath = Path.Combine(CacheDirectory, GetMonsterCardFilename(monsterNum, cardType));
        if (File.Exists(filepath))
        {
            return true;
        }
        else
        {
            Debug.Log("Not cached. " + monsterNum);
            return false;
        }
    }


    /// <summary>
    /// A monster counts as cached only when both its NORMAL and AWAKEN images exist; &amp;&amp;
    /// stops after the first miss, so only that miss is logged.
    /// </summary>
    public static bool IsCached(int monsterNum)
    {
        return IsCached(monsterNum, MonsterCardCache.CardType.NORMAL) && IsCached(monsterNum, MonsterCardCache.CardType.AWAKEN);
    }


    /// <summary>
    /// Decodes the cached PNG into a new texture, and LoadImage resizes the 1x1 placeholder to the
    /// image's size. Any exception, such as a missing file, yields null instead.
    /// </summary>
    public static Texture2D GetTexture(int monsterNum, MonsterCardCache.CardType cardType)
    {
        var filepath = Path.Combine(CacheDirectory, GetMonsterCardFilename(monsterNum, cardType));
        byte[] data = null;
        try
        {
            data = File.ReadAllBytes(filepath);
            Texture2D texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
            texture.LoadImage(data);
            return texture;
        }
        catch (Exception e)
        {
            return null;
        }
    }

    /// <summary>
    /// Example: monster 12 with NORMAL gives L_12A.png and with AWAKEN gives L_12B.png; any type
    /// other than NORMAL gets the B suffix.
    /// </summary>
    static private string GetMonsterCardFilename(int monsterNum, MonsterCardCache.CardType cardType)
    {
        return string.Format("L_{0}{1}.png", monsterNum, (cardType == MonsterCardCache.CardType.NORMAL) ? "A" : "B");
    }

    /// <summary>
    /// Returns true only when a new entry was added. A card already on disk returns false and never
    /// gets the callback. A card already in the queue returns false but gains the callback if that
    /// delegate is not in its list yet.
    /// </summary>
    static private bool QueueMonsterCard(int monsterNum, MonsterCardCache.CardType cardType, MonsterCardCache.DownloadPriority priority = MonsterCardCache.DownloadPriority.URGENT, Action<int> callback = null)
    {

        if (IsCached(monsterNum, cardType))
            return false;

        var cache = downloadQueue.Find(m => m.MonsterNum == monsterNum && m.MonsterCardType == cardType);
        if (cache != null)
        {
            if (callback != null && !cache.callback.Contains(callback))
            {
                cache.callback.Add(callback);
            }
            return false;
        }
        var filename = GetMonsterCardFilename(monsterNum, cardType);
        // Path.Combine joins the server prefix and the file name; the prefix already ends in a
        // slash, so no separator is inserted.
        var url = Path.Combine(CacheServerURL, filename);


        var newCache = new MonsterCardCache()
        {
            MonsterNum = monsterNum,
            MonsterCardType = cardType,
            Priority = priority,
            filename = filename,
            url = url,
        };
        if (callback != null)
        {
            newCache.callback.Add(callback);
        }
        downloadQueue.Add(newCache);
        return true;
    }



    /// <summary>
    /// Queues both images of a monster with the same priority and callback, so the callback can
    /// fire once per image. Both calls always run because their results are stored before the ||.
    /// </summary>
    static private bool QueueMonsterCard(int monsterNum,
            MonsterCardCache.DownloadPriority priority = MonsterCardCache.DownloadPriority.URGENT,
            Action<int> callback = null)
    {

        var re1 = QueueMonsterCard(monsterNum, MonsterCardCache.CardType.NORMAL, priority, callback);
        var re2 = QueueMonsterCard(monsterNum, MonsterCardCache.CardType.AWAKEN, priority, callback);
        return re1 || re2;
    }

    /// <summary>
    /// Queues one image as URGENT and starts the downloader. If that image is already cached,
    /// nothing is queued and the callback is never invoked for it.
    /// </summary>
    public static void DownloadMonsterCard(int monsterNum, MonsterCardCache.CardType cardType, Action<int> callback)
    {
        QueueMonsterCard(monsterNum, cardType, MonsterCardCache.DownloadPriority.URGENT, callback);
        StartDownload();
    }

    /// <summary>
    /// When the queue is empty the state stays WAITING. Otherwise the handlers are subscribed for
    /// this request and remove themselves when they run. The file is written into TempDirectory,
    /// where OnDownloadComplete looks for it under the card's file name.
    /// </summary>
    static private void StartDownload()
    {
        if (downloadState != DownloadState.WAITING)
        {
            return;
        }

        monsterCardLastDownloaded = GetNextMonsterCard();
        if (monsterCardLastDownloaded != null)
        {
            downloadState = DownloadState.DOWNLOADING;

            FileDownloader.OnDownloadComplete += OnDownloadComplete;
            FileDownloader.OnDownloadError += HandleOnDownloadError;
            FileDownloader.DownloadFile(monsterCardLastDownloaded.url, TempDirectory, FileDownloader.DownloadType.DOWNLOAD, true);
        }
    }

    /// <summary>
    /// Logs the failure, then drops every pending card, not just the failed one, without calling
    /// any of their callbacks. The state returns to WAITING so that a later DownloadMonsterCard can
    /// start the downloader again.
    /// </summary>
    private static void HandleOnDownloadError(FileDownloader.RequestState state)
    {
        FileDownloader.OnDownloadError -= HandleOnDownloadError;
        FileDownloader.OnDownloadComplete -= OnDownloadComplete;

        Debug.Log(state.Url + "\n" + state.internalException.Message);
        var cache = downloadQueue.Find((q) => q.url == state.Url);
        Debug.Log(cache);

        // Just popup error message, don't process download further.
        downloadQueue.Clear();
        downloadState = DownloadState.WAITING;
        if (!isPopupOpened)
        {
            isPopupOpened = true;
            SceneManager.Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "CARD_DOWNLOAD_PROBLEM", () =>
            {
                isPopupOpened = false;
            });
        }
    }

    /// <summary>
    /// Only a URL that is found in the queue advances the queue.
    /// </summary>
    public static void OnDownloadComplete(string url)
    {
        FileDownloader.OnDownloadComplete -= OnDownloadComplete;

        MonsterCardCache cache = downloadQueue.Find(q => q.url == url);

        if (cache != null)
        {

            // Created on the first completed download, before File.Move, which needs the
            // destination directory to exist.
            if (!Directory.Exists(CacheDirectory))
            {
                Directory.CreateDirectory(CacheDirectory);
            }


            var tempPath = Path.Combine(TempDirectory, cache.filename);

            // If the temporary file is missing, the entry is dropped and its callbacks are not
            // called.
            if (!File.Exists(tempPath))
            {
                downloadQueue.Remove(cache);
            }
            else
            {
                FileInfo fileInfo = new FileInfo(tempPath);

                // Files of 90 KB or less are rejected and dropped from the queue, so the next card
                // is fetched on the next StartDownload.
                if (fileInfo.Length <= 90 * 1024)
                {
                    Debug.Log("Wrong File");  //trash file!  
                    downloadQueue.Remove(cache);
                }
                else
                {

                    // After the move, IsCached returns true for this card.
                    File.Move(tempPath, Path.Combine(CacheDirectory, cache.filename));
                    IsCached(cache.MonsterNum, cache.MonsterCardType);

                    if (cache.callback != null)
                    {
                        // Each callback receives the monster number. An exception thrown by one
                        // callback is swallowed so the rest still run and the queue keeps moving.
                        foreach (var cb in cache.callback)
                        {
                            try
                            {
                                if (cb != null)
                                {
                                    cb(cache.MonsterNum);
                                }
                            }
                            catch (Exception e)
                            {
                                //ignore
                            }
                        }
                    }

                    downloadQueue.Remove(cache);
                    cache = null;
                }
            }

            // Every branch above has removed the entry, so StartDownload moves on to the new head.
            downloadState = DownloadState.WAITING;
            StartDownload();
        }
    }


    /// <summary>
    /// Returns the head of the list, regardless of Priority.
    /// </summary>
    static MonsterCardCache GetNextMonsterCard()
    {
        if (downloadQueue.Count > 0)
        {
            return downloadQueue[0];
        }
        return null;
    }

    public static void DownloadBackground()
    {
        if (downloadQueue.Count > 0)
        {
            return;
        }
        var card = GetNextMonsterCard();
    }

}
