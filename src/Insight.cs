/*
 * Plays an insight movie through a movie player component added in Awake, and keeps a static
 * catalogue of entries read from a JSON file. StartMovie pauses three audio categories, hands the
 * playback to the player and sets m_show. The next Update sees m_show without m_isShowing, loads
 * the movie and sets DialogManager.IsInsight, then checks each frame whether playback ended and
 * raises MovieCloseOccurred. Clearing m_show closes the player on the following Update, while
 * StopMovie closes it at once, unpauses the audio and destroys the player component.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Insight : MonoBehaviour
{
    [System.Serializable]
    public class InsightEntry
    {
        public string m_id;
        public string m_title;
        public string m_videoPath;
        public string m_thumbnail;
        public string m_srt;

        public InsightEntry(string title, string videoPath, string thumb, string srt, string id)
        {
            m_title = title;
            m_id = id;
            m_videoPath = videoPath;
            m_thumbnail = thumb;
            m_srt = srt;
        }
    }

    public class UnlockedInsight
    {
        public string m_id;
        public long m_unlockedOn;
        public float m_amountViewed;
    }

    // This duplicates some functionality of the character voice handler.
    public delegate void MovieClosedHandler(Insight insight);

    public Color m_background;
    public string m_videoFolder;
    public string m_videoFile;
    public TextAsset m_srtFile;
    public TextAsset m_dfxpFile;
    public string m_movieTexture;
    public bool m_show = false;
    /// <summary>
    /// This is the state Update has actually loaded, while m_show is the requested state; Update
    /// reconciles the two each frame.
    /// </summary>
    bool m_isShowing = false;    
    public InsightEntry m_insight = null;

    MIVIRO.GenericMoviePlayer m_moviePlayer;

    public MovieClosedHandler MovieCloseOccurred;

    /// <summary>
    /// Static, so every Insight instance shares one catalogue.
    /// </summary>
    private static List<InsightEntry> m_insights = new List<InsightEntry>();

    private bool LoadMovie()
    {        
        // The subtitle files, host object and texture name are copied into the player before each
        // load, so changes to these fields apply from the next load.
        m_moviePlayer.m_dfxpFile = m_dfxpFile;
        m_moviePlayer.m_srtFile = m_srtFile;
        m_moviePlayer.m_gameObject = gameObject;
        m_moviePlayer.m_movieTexture = m_movieTexture;

        return m_moviePlayer.Load(m_videoFolder, m_videoFile);
    }

    public void Awake()
    {        
        // The concrete FPLAndroidMoviePlayer is used through the GenericMoviePlayer field and is
        // also published on VideoPreRender's static field.
        m_moviePlayer = gameObject.AddComponent<FPLAndroidMoviePlayer>();
        // An AudioSource is added only when none exists, so the object always has exactly one
        // after Awake.
        if (gameObject.audio == null)
        {
            gameObject.AddComponent<AudioSource>();
        }
        VideoPreRender.m_moviePlayer = m_moviePlayer;
    }

    public void Update()
    {
        if (m_show == false)
        {
            if (m_isShowing == true)
            {
                m_moviePlayer.Close();
                DialogManager.IsInsight = false;
                m_isShowing = false;
            }
            return;
        }
            
        // start?
        if (m_isShowing == false)
        {
            // m_isShowing is set before loading. On failure m_show is cleared, so the next Update
            // takes the close branch, closing the player and resetting DialogManager.IsInsight.
            m_isShowing = true;
            if (LoadMovie() == false)
            {
                Logging.LogError("Error loading Insight movie: " + m_videoFolder + m_videoFile + ".  The plugin does not provide more information.");
                m_show = false;
            }
            else
            {
                DialogManager.IsInsight = true;
            }
        }

        // update?
        if (m_isShowing == true)
        {
            // MovieEnded runs on every frame the player reports it has ended, until something
            // clears m_show.
            if (m_moviePlayer.HasEnded() == true)
            {
                MovieEnded();
            }
        }
    }

    public void StartMovie(VideoPlayback p)
    {
        // Calls on an inactive object do nothing, including the audio pause.
        if ((gameObject.activeInHierarchy == false) || (gameObject.activeSelf == false))
            return;
        // Pause audio mixer here.

        AudioController.PauseCategory( "Master/Menu/Music", 0.0f );
        AudioController.PauseCategory( "Master/Menu/Sound", 0.0f );
        AudioController.PauseCategory( "Master/Title", 0.0f );

        m_moviePlayer.m_playback = p;        

        // Loading is deferred: the next Update sees m_show set and calls LoadMovie.
        m_show = true;

        DialogManager.IsInsight = true;
    }

    public void MovieEnded()
    {
        if (MovieCloseOccurred != null)
        {
            MovieCloseOccurred(this);
        }
    }

    public float AmountViewed()
    {        
        if (m_moviePlayer == null)
            return 0.0f;

        return m_moviePlayer.AmountViewed();
    }

    public void StopMovie()
    {
        if ((gameObject.activeInHierarchy == false) || (gameObject.activeSelf == false))
            return;
        // Resume audio mixer here.
        AudioController.UnpauseCategory( "Master/Menu/Music", 0.0f );
        AudioController.UnpauseCategory( "Master/Menu/Sound", 0.0f );
        AudioController.UnpauseCategory( "Master/Title", 0.0f );

        m_moviePlayer.Close();
        DialogManager.IsInsight = false;

        m_isShowing = false;
        m_show = false;

        Destroy(m_moviePlayer);
    }

    public bool IsShowing
    {
        // This reports the requested state, so it is true right after StartMovie, before Update
        // has loaded anything.
        get { return m_show; }
    }    

    public static List<InsightEntry> Insights
    {
        get
        {
            // Loading is lazy and happens whenever the list is empty, so a file that yields no
            // entries is reread on every access.
            if (m_insights == null || m_insights.Count == 0)
            {
                LoadInsightList();
            }

            return m_insights;
        }
    }

    public static void DataFileOpened()
    {
        m_insights.Clear();
    }

    public static void HandleJSONObject(JSONObject obj)
    {
        // Missing keys become empty strings rather than null.
        string title = JSONUtil.GetString(obj, "TITLE", String.Empty);
        string video = JSONUtil.GetString(obj, "VIDEO", String.Empty);
        string thumb = JSONUtil.GetString(obj, "THUMBNAIL", String.Empty);
        string srt = JSONUtil.GetString(obj, "SRT", String.Empty);
        string id = JSONUtil.GetString(obj, "ID", String.Empty);

        InsightEntry entry = new InsightEntry(title, video, thumb, srt, id);

        m_insights.Add(entry);
    }

    public static void LoadInsightList()
    {
        JSONFile jsonFile = new JSONFile();
        // DataFileOpened, which clears the list, and HandleJSONObject, which appends one entry
        // built from a JSON object, are passed as callbacks to JSONFile.Load.
        jsonFile.Load(FilePaths.InsightPath, DataFileOpened, HandleJSONObject);
    }
}
