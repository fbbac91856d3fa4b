/*
 * Shows a webcam feed in a popup. Init reads a URL from the data node, and SetPano downloads it
 * once and sniffs the MIME type of the bytes. A picture is decoded into a sprite on PanoImg; a
 * video URL goes to a LibVLC player, and Update copies its frames into a RenderTexture shown on
 * m_CanvasScreen. SwitchFullScreen animates between a 576-high and a 1080-high layout, with
 * mIsLoading and mIsSwitching blocking overlapping loads and resizes. Close, OnClose and OnDestroy
 * all free the request, the sprite, the video textures and the player through ReleaseResources.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using LibVLCSharp;
using Co;

/// <summary>
/// Style descriptor tied to the WebcamPopup class as a popup menu; it declares no entries of its
/// own.
/// </summary>
public class WebcamPopupStyle : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "WebcamPopup";
    }
    
    public override MenuType GetMenuType()
    {
        return MenuType.Popup;
    }
    
    public WebcamPopupStyle(string name, InfosType type, string desc) : base(name, type, desc, Template.Jalrobex)
    {
    }
}

/// <summary>
/// Data descriptor for WebcamPopup; its URL entry is the key Init uses to read the feed address
/// from the node's content.
/// </summary>
public class WebcamPopupData : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Data;
    }

    public override string GetRefClassName()
    {
        return "WebcamPopup";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Popup;
    }
    
    public WebcamPopupData(string name, InfosType type, string desc) : base(name, type, desc, Template.Jalrobex)
    {
    }

    public static WebcamPopupData URL = new WebcamPopupData("url", InfosType.String, "Url de l'image webcam, seule les images sont gérées actuellement.");
}

public class WebcamPopup : MonoBehaviour, IMenu<WebcamPopupStyle, WebcamPopupData>
{
    public RectTransform RectTr { get; set; }
    public DataNode CurrentData { get; set; }
    public bool IsPopup { get { return true; } }
    public bool IsSelected { get; set; }
    
    /// <summary>
    /// Shows decoded still pictures; whether it is enabled also decides which rect SwitchSize
    /// resizes and moves.
    /// </summary>
    public Image PanoImg;
    /// <summary>
    /// False selects the 576-high windowed layout and true the 1080-high one; SetPano resets it to
    /// false on each load.
    /// </summary>
    private bool mIsFullScreen = false;
    private RectTransform mBackground = null;
    /// <summary>
    /// Set by SetPano and cleared once a picture or video is applied; while it is set, new loads
    /// and size switches are ignored.
    /// </summary>
    private bool mIsLoading = false;
    /// <summary>
    /// The texture and sprite are created here and destroyed by ReleasePano.
    /// </summary>
    private Texture2D mPanoTexture;
    private Sprite mPanoSprite;
    private UnityWebRequest mRequest;

    /// <summary>
    /// Static, so one LibVLC instance is shared by every popup and outlives any single one.
    /// </summary>
    public static LibVLC m_LibVLC;
    public MediaPlayer m_MediaPlayer;
    public RawImage m_CanvasScreen;
    /// <summary>
    /// Wraps the player's native frame pointer; m_Texture holds the flipped copy that the RawImage
    /// displays.
    /// </summary>
    private Texture2D _vlcTexture;
    /// <summary>
    /// Last frame size accepted by ResizeOutputTextures; resetting it to zero makes Update rebuild
    /// the textures.
    /// </summary>
    private uint _vlcRequestedWidth = 0;
    private uint _vlcRequestedHeight = 0;
    public string m_Path = "";
    public RenderTexture m_Texture;
    public bool m_FlipTextureX = false;
    public bool m_FlipTextureY = true;
    public bool m_AutomaticallyFlipOnAndroid = true;
    public bool m_PlayOnAwake = true;
    public bool m_LogToConsole = false;
    /// <summary>
    /// Width over height of the last decoded picture, starting at 1.
    /// </summary>
    private float mCurrentRatio = 1.0f;
    private bool mIsSwitching = false;
    
    private void Awake()
    {
        if (m_CanvasScreen == null)
        {
            m_CanvasScreen = GetComponent<RawImage>();
        }
        // With the defaults, Android ends up with no vertical flip and other platforms with one.
        if (m_AutomaticallyFlipOnAndroid && Application.platform == RuntimePlatform.Android)
            m_FlipTextureY = !m_FlipTextureY;
        // m_Path is empty unless it was set on the component, so a popup built through Init starts
        // the player only when the download turns out to be a video.
        if (m_PlayOnAwake && !string.IsNullOrEmpty(m_Path))
        {
            Open();
        }
    }

    private void OnDestroy()
    {
        // This also runs after OnClose; each release step nulls what it frees, so the second pass
        // finds nothing left to free.
        ReleaseResources();
    }

    private void Update()
    {
        if (m_MediaPlayer == null)
            return;

        uint height = 0;
        uint width = 0;

        m_MediaPlayer.Size(0, ref width, ref height);
        // The textures are rebuilt whenever the reported size differs from the last accepted one.
        // While the player reports a zero size, ResizeOutputTextures does nothing and no frame is
        // copied.
        if (_vlcTexture == null || _vlcRequestedWidth != width || _vlcRequestedHeight != height)
        {
            ResizeOutputTextures(width, height);
        }

        if (_vlcTexture != null)
        {
            var texPtr = m_MediaPlayer.GetTexture(width, height, out var updated);
            // Only a new frame with a valid pointer is copied, so nothing is blitted again when
            // the player has no new frame.
            if (updated && texPtr != System.IntPtr.Zero)
            {
                _vlcTexture.UpdateExternalTexture(texPtr);

                // flip the texture as it's coming out upside down
                var scale = new Vector2(m_FlipTextureX ? -1 : 1, m_FlipTextureY ? -1 : 1);
                // A scale of -1 on an axis mirrors it with a zero offset; the defaults give (1,
                // -1), a vertical flip only.
                Graphics.Blit(_vlcTexture, m_Texture, scale, Vector2.zero);
            }
        }
    }

    public void Init(DataNode pDesc, Transform pParent, Style pStyle)
    {
        CurrentData = pDesc;

        RectTr = GetComponent<RectTransform>();
        RectTr.SetParent(BaseApplication.GetInstance().MainCanvas.transform);
        RectTr.offsetMin = Vector2.zero;
        RectTr.offsetMax = Vector2.zero;

        // Both displays start hidden until the downloaded content decides which one to show.
        PanoImg.enabled = false;

        m_CanvasScreen.enabled = false;

        // The background is taken as the third child, so the prefab's child order matters.
        mBackground = transform.GetChild(2) as RectTransform;

        GetComponent<Button>().onClick.AddListener(() => Close());

        // Init ends by starting the download, with the node's name as the caption.
        SetPano(CurrentData.Name, CurrentData.ContentNode[WebcamPopupData.URL.Value].Value);
    }

    public void SetPano(string name, string filePath)
    {
        // A call made while a load is running is dropped rather than queued.
        if (!mIsLoading)
        {
            mIsLoading = true;
            gameObject.SetActive(true);
            GetComponentInChildren<Text>().text = name;
            mIsFullScreen = false;
            StartCoroutine(DownloadAndSetMedia_Coroutine(filePath));
        }
    }

    IEnumerator DownloadAndSetMedia_Coroutine(string filePath)
    {
        // The whole response is downloaded only to sniff its type; for a video, the player opens
        // the same URL again.
        mRequest = UnityWebRequest.Get(filePath);
        yield return mRequest.SendWebRequest();
        if (mRequest.result != UnityWebRequest.Result.Success)
        {
            LogRequestError(mRequest);
        }
        else
        {
            byte[] xResponse = mRequest.downloadHandler.data;
            string mime = MediaType.GetMimeType(xResponse);

            if (MediaType.IsImage(mime))
            {
                SettingPano(filePath, xResponse);
            }
            else if (MediaType.IsVideo(mime))
            {
                SettingVideo(filePath);
            }
            else
            {
                FileInfo xFileInfo = new FileInfo(filePath);
                // The extension comes from the URL string and is used only in this message; name
                // here is the GameObject's name.
                Debug.LogError("Le format " + xFileInfo.Extension + " du fichier de la webcam: " + name + " n’est pas géré.");
            }
        }

        // This runs after every outcome. The load ends, the request is freed, and a near-zero
        // duration snaps the layout to the current mode with no visible animation.
        mIsLoading = false;
        DisposeRequest();
        StartCoroutine(SwitchSize(0.00001f));

        yield return null;
    }

    bool TestForVideoOrPicture()
    {
        return true;
    }

    void SettingVideo(string pFilepath)
    {
        // mCurrentRatio keeps its previous value (initially 1), so the background uses that ratio,
        // and SwitchSize does not resize the RawImage.
        Open(pFilepath);
        PanoImg.enabled = false;
        m_CanvasScreen.enabled = true;
        mIsLoading = false;
    }

    void SettingPano(string pFilepath, byte[] pData)
    {
        SpriteFromData(pFilepath, pData, PanoImg);
        PanoImg.enabled = true;
        m_CanvasScreen.enabled = false;
        mIsLoading = false;
    }

    /// <summary>
    /// Frees the previous sprite and texture first, so repeated loads do not pile them up.
    /// LoadImage replaces the 2x2 placeholder with the decoded size, and its second argument drops
    /// the CPU-side copy.
    /// </summary>
    void SpriteFromData(string pFilePath, byte[] pData, Image pImage)
    {
        ReleasePano();

        Texture2D xTex = new Texture2D(2, 2, TextureFormat.RGBA32, false);
        xTex.name = Path.GetFileNameWithoutExtension(pFilePath);

        if (!xTex.LoadImage(pData, true))
        {
            // When decoding fails, the texture is destroyed and PanoImg keeps no sprite.
            Destroy(xTex);
            Debug.LogError("Impossible de décoder l’image de la webcam : " + pFilePath);
            return;
        }

        xTex.filterMode = FilterMode.Bilinear;

        mPanoTexture = xTex;

        mPanoSprite = Sprite.Create(xTex, new Rect(0, 0, xTex.width, xTex.height), new Vector2(0.5f, 0.5f));
        mPanoSprite.name = xTex.name;
        pImage.sprite = mPanoSprite;

        // A 1280x720 picture gives 1.778, so the image becomes 576 × 1.778 ≈ 1024 wide at the
        // windowed height.
        mCurrentRatio = xTex.width / (float)xTex.height;

        pImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 576 * mCurrentRatio);
    }

    void LogRequestError(UnityWebRequest request)
    {
        // Builds one multi-line message: Unity's error text, download progress as a percentage
        // (0.42 gives 42 %), the HTTP code, a description from the table, then a sentence for the
        // failure kind.
        string xMsg = "Code d’erreur UnityWebRequest.Result :\u202F" + request.error + "\n";
        xMsg += "Chargement de l’image : " + (request.downloadProgress * 100d) + " %\n";
        xMsg += "Code de la réponse de la requête HTTP : " + request.responseCode + "\n";

        // Codes de statu de requête HTTP
        // https://developer.mozilla.org/fr/docs/Web/HTTP/Reference/Status
        Dictionary<long, string> xApiResponseCodes = new Dictionary<long, string>()
        {
            {100, "Continue"}, {101, "Switching Protocols"}, {102, "Processing"}, {103, "Early Hints"},
            {200, "La requète a réussie."}, {201, "Created"}, {202, "Accepted"}, {203, "Non - Authoritative Information"}, {204, "No Content"}, {205, "Reset Content"}, {206, "Partial Content"}, {207, "Multi - Status"}, {208, "Already Reported"}, {226, "IM Used"},
            {300, "Multiple Choices"}, {301, "Moved Permanently"}, {302, "Found"}, {303, "See Other"}, {304, "Not Modified"}, {307, "Temporary Redirect"}, {308, "Permanent Redirect"},
            {400, "Bad Request"}, {401, "Unauthorized"}, {402, "Payment Required"}, {403, "Forbidden"}, {404, "La ressource demandée n’a pas été trouvée par le serveur."}, {405, "Method Not Allowed"}, {406, "Not Acceptable"}, {407, "Proxy Authentication Required"}, {408, "Request Timeout"}, {409, "Conflict"}, {410, "Gone"}, {411, "Length Required"}, {412, "Precondition Failed"}, {413, "Content Too Large"}, {414, "URI Too Long"}, {415, "Unsupported Media Type"}, {416, "Range Not Satisfiable"}, {417, "Expectation Failed"}, {418, "I'm a teapot"}, {421, "Misdirected Request"}, {422, "Unprocessable Content"}, {423, "Locked"}, {424, "Failed Dependency"}, {425, "Too Early"}, {426, "Upgrade Required"}, {428, "Precondition Required"}, {429, "Too Many Requests"}, {431, "Request Header Fields Too Large"}, {451, "Unavailable For Legal Reasons"},
            {500, "Le serveur a rencontré un problème inattendu qui l'empêche de répondre à la requête."}, {501, "Not Implemented"}, {502, "Bad Gateway"}, {503, "Service Unavailable"}, {504, "Gateway Timeout"}, {505, "HTTP Version Not Supported"}, {506, "Variant Also Negotiates"}, {507, "Insufficient Storage"}, {508, "Loop Detected"}, {510, "Not Extended"}, {511, "Network Authentication Required"},
        };
        // A code outside the table adds no description line.
        if (xApiResponseCodes.ContainsKey(request.responseCode))
            xMsg += xApiResponseCodes[request.responseCode] + "\n";

        // UnityWebRequest.Result
        // https://docs.unity3d.com/6000.4/Documentation/ScriptReference/Networking.UnityWebRequest-result.html
        switch (request.result)
        {
            // Success and InProgress add no sentence.
            case UnityWebRequest.Result.ConnectionError:
                xMsg += "Échec de la communication avec le serveur. Par exemple, la requête n'a pas pu se connecter ou n'a pas pu établir un canal sécurisé.";
                break;
            case UnityWebRequest.Result.ProtocolError:
                xMsg += "Le serveur a renvoyé une réponse d'erreur. La requête a réussi à communiquer avec le serveur, mais a reçu une erreur telle que définie par le protocole de connexion.";
                break;
            case UnityWebRequest.Result.DataProcessingError:
                xMsg += "Erreur dans le traitement des données. La demande a réussi à communiquer avec le serveur, mais a rencontré une erreur lors du traitement des données reçues. Par exemple, les données étaient corrompues ou ne se présentaient pas dans le bon format.";
                break;
        }

        Debug.LogError(xMsg);
    }

    public void Close()
    {
        // This object's coroutines are stopped first, so a pending download does not continue on a
        // popup that is being torn down.
        StopAllCoroutines();
        StartCoroutine(OnClose());
    }

    public void SwitchFullScreen()
    {
        // The flag flips before the 0.3 second animation starts, so SwitchSize reads the new mode.
        if(mIsSwitching || mIsLoading)
            return;

        mIsSwitching = true;
        mIsFullScreen = !mIsFullScreen;
        StartCoroutine(SwitchSize(0.3f));
    }

    /// <summary>
    /// Animates toward the mode in mIsFullScreen. Windowed, the background sits at (200,0) and is
    /// 576 high; full screen, it sits at (0,0) and is 1080 high. Its width is the height times the
    /// ratio, with any ratio above 1.7 replaced by 1.8. For a 1920x1080 picture (ratio 1.778), the
    /// background becomes 1036.8 or 1944 wide and the image 1024 or 1920.
    /// </summary>
    public IEnumerator SwitchSize(float pDuration = 0.00001f)
    {
        UIAnim_Group xAnimGroup = new UIAnim_Group(mSendCallback: false);
        RectTransform xRectTr = (PanoImg.enabled ? PanoImg.rectTransform : m_CanvasScreen.rectTransform);
        float xCurrentRatio = mCurrentRatio;

        if (mCurrentRatio > 1.7)
        {
            xCurrentRatio = 1.8f;
        }

        if (mIsFullScreen)
        {
            xAnimGroup.AddAnimation(new UIAnim_GoToPosition(pDuration, mBackground, new Vector3(0, 0, 0)));
            xAnimGroup.AddAnimation(new UIAnim_ChangeSize(pDuration, mBackground, new Vector2(1080 * xCurrentRatio, 1080)));

            if (PanoImg.enabled) {
                xAnimGroup.AddAnimation(new UIAnim_ChangeSize(pDuration, xRectTr, new Vector2(1080 * mCurrentRatio, 1080)));
                // The x offset scales with the size change, since the ratio cancels out: going
                // full screen multiplies it by 1080/576 = 1.875, so 100 becomes 187.5.
                var xRatioTranslate = (xRectTr.anchoredPosition3D.x / (576 * mCurrentRatio)) * (1080 * mCurrentRatio);
                xAnimGroup.AddAnimation(new UIAnim_GoToPosition(pDuration, xRectTr, new Vector3(xRatioTranslate, 0, 0)));
            }
        }
        else
        {
            xAnimGroup.AddAnimation(new UIAnim_GoToPosition(pDuration, mBackground, new Vector3(200, 0, 0)));
            xAnimGroup.AddAnimation(new UIAnim_ChangeSize(pDuration, mBackground, new Vector2(576 * xCurrentRatio, 576)));
            
            if (PanoImg.enabled) {
                xAnimGroup.AddAnimation(new UIAnim_ChangeSize(pDuration, xRectTr, new Vector2(576 * mCurrentRatio, 576)));
                // Going back to windowed divides it by the same factor, so 187.5 returns to 100.
                var xRatioTranslate = (xRectTr.anchoredPosition3D.x / (1080 * mCurrentRatio)) * (576 * mCurrentRatio);
                xAnimGroup.AddAnimation(new UIAnim_GoToPosition(pDuration, xRectTr, new Vector3(xRatioTranslate, 0, 0)));
            }
        }

        // The group runs on the shared CoroutineObject, and this coroutine waits for it before
        // clearing mIsSwitching.
        yield return CoroutineObject.GetInstance().StartCoroutine(xAnimGroup.DoAnimation());

        mIsSwitching = false;
    }

    public IEnumerator OnOpen()
    {
        yield return null;
    }

    public IEnumerator OnClose()
    {
        // Resources are freed before the destroy, so nothing of the player or textures lingers
        // into OnDestroy.
        ReleaseResources();
        Destroy(gameObject);
        yield return null;
    }

    private void ReleaseResources()
    {
        DisposeRequest();
        ReleasePano();
        ReleaseVlcTextures();
        DestroyMediaPlayer();
    }

    private void DisposeRequest()
    {
        if (mRequest == null)
            return;

        // A request still in flight is aborted before it is disposed, so closing mid-download
        // stops the transfer; later calls return early once mRequest is null.
        if (!mRequest.isDone)
            mRequest.Abort();

        mRequest.Dispose();
        mRequest = null;
    }

    private void ReleasePano()
    {
        // The sprite is detached only when PanoImg still shows the one this popup created; a
        // sprite assigned elsewhere is left in place.
        if (PanoImg != null && PanoImg.sprite == mPanoSprite)
        {
            PanoImg.sprite = null;
        }

        if (mPanoSprite != null)
        {
            Destroy(mPanoSprite);
            mPanoSprite = null;
        }

        if (mPanoTexture != null)
        {
            Destroy(mPanoTexture);
            mPanoTexture = null;
        }
    }

    private void ReleaseVlcTextures()
    {
        if (m_CanvasScreen != null && m_CanvasScreen.texture == m_Texture)
        {
            m_CanvasScreen.texture = null;
        }

        if (m_Texture != null)
        {
            // The RenderTexture's GPU memory is released before the object is destroyed.
            m_Texture.Release();
            Destroy(m_Texture);
            m_Texture = null;
        }

        if (_vlcTexture != null)
        {
            Destroy(_vlcTexture);
            _vlcTexture = null;
        }

        // Zeroed sizes make Update rebuild both textures on the next frame while a player exists.
        _vlcRequestedWidth = 0;
        _vlcRequestedHeight = 0;
    }

    public void Select(DataNode pNode)
    {
    }

    public void Deselect(DataNode pNode)
    {

    }

    public void Open(string path)
    {
        Log("VLCPlayerExample Open " + path);
        m_Path = path;
        Open();
    }

    /// <summary>
    /// Creates the shared LibVLC and this popup's player on first use. Surrounding double quotes
    /// are trimmed so a quoted path still parses as a Uri. The old media is disposed only after the
    /// new one is assigned.
    /// </summary>
    public void Open()
    {
        Log("VLCPlayerExample Open");

        if (m_LibVLC == null)
            CreateLibVLC();
        if (m_MediaPlayer == null)
            CreateMediaPlayer();

        var oldMedia = m_MediaPlayer.Media;
        var trimmedPath = m_Path.Trim('"');
        m_MediaPlayer.Media = new Media(new System.Uri(trimmedPath));
        oldMedia?.Dispose();
        Play();
    }

    public void Play()
    {
        Log("VLCPlayerExample Play");
        m_MediaPlayer?.Play();
    }

    public void Pause()
    {
        Log("VLCPlayerExample Pause");
        m_MediaPlayer?.Pause();
    }

    public void Stop()
    {
        Log("VLCPlayerExample Stop");
        // Without textures, Update recreates them once the player reports a frame size again.
        ReleaseVlcTextures();
        m_MediaPlayer?.Stop();
    }

    public void Seek(long timeDelta)
    {
        Log("VLCPlayerExample Seek " + timeDelta);
        // The argument is an offset added to the current time, not an absolute position.
        m_MediaPlayer?.SetTime(m_MediaPlayer.Time + timeDelta);
    }

    public void SetTime(long time)
    {
        Log("VLCPlayerExample SetTime " + time);
        m_MediaPlayer?.SetTime(time);
    }

    public void SetVolume(int volume = 100)
    {
        Log("VLCPlayerExample SetVolume " + volume);
        m_MediaPlayer?.SetVolume(volume);
    }

    /// <summary>
    /// Each property returns 0 or false instead of failing when there is no player or media.
    /// </summary>
    public int Volume => m_MediaPlayer == null ? 0 : m_MediaPlayer.Volume;
    public bool IsPlaying => m_MediaPlayer == null ? false : m_MediaPlayer.IsPlaying;
    public long Duration => m_MediaPlayer == null || m_MediaPlayer.Media == null ? 0 : m_MediaPlayer.Media.Duration;
    public long Time => m_MediaPlayer == null ? 0 : m_MediaPlayer.Time;

    public List<MediaTrack> Tracks(TrackType type)
    {
        Log("VLCPlayerExample Tracks " + type);
        // Without a player, the conversion receives null and returns an empty list.
        return ConvertMediaTrackList(m_MediaPlayer?.Tracks(type));
    }

    public MediaTrack SelectedTrack(TrackType type)
    {
        Log("VLCPlayerExample SelectedTrack " + type);
        return m_MediaPlayer?.SelectedTrack(type);
    }

    public void Select(MediaTrack track)
    {
        Log("VLCPlayerExample Select " + track.Name);
        m_MediaPlayer?.Select(track);
    }

    public void Unselect(TrackType type)
    {
        Log("VLCPlayerExample Unselect " + type);
        m_MediaPlayer?.Unselect(type);
    }

    public VideoOrientation? GetVideoOrientation()
    {
        //this call will return video tracks only if the video is already playing, otherwise the track list will be empty
        var videoTracks = m_MediaPlayer?.Tracks(TrackType.Video);
        if (videoTracks == null || videoTracks.Count == 0)
            return default;
        
        //tracks order or count might change in your implementation
        var track = videoTracks[0];
        if (track == null)
            return default;
        
        return track.Data.Video.Orientation;
    }

    private void CreateLibVLC()
    {
        Log("VLCPlayerExample CreateLibVLC");

        if (m_LibVLC != null)
        {
            // Replacing the static instance affects every popup that uses it.
            m_LibVLC.Dispose();
            m_LibVLC = null;
        }
        
        Core.Initialize(Application.dataPath);
        m_LibVLC = new LibVLCSharp.LibVLC(enableDebugLogs: m_LogToConsole);
        // This turns off stack traces for every Log-level message in the application, not only the
        // forwarded library lines.
        Application.SetStackTraceLogType(LogType.Log, StackTraceLogType.None);
        m_LibVLC.Log += (s, e) =>
        {
            // An exception thrown while forwarding a line is logged here rather than escaping the
            // library's log event.
            try
            {
                if (m_LogToConsole)
                    Log(e.FormattedLog);
            }
            catch (System.Exception ex)
            {
                Log("Exception caught in libVLC.Log: \n" + ex);
            }
        };
    }

    private void CreateMediaPlayer()
    {
        Log("VLCPlayerExample CreateMediaPlayer");

        // An existing player is torn down, with its textures, before a new one is created.
        if (m_MediaPlayer != null)
        {
            DestroyMediaPlayer();
        }
        m_MediaPlayer = new LibVLCSharp.MediaPlayer(m_LibVLC);
    }

    private void DestroyMediaPlayer()
    {
        Log("VLCPlayerExample DestroyMediaPlayer");

        if (m_MediaPlayer == null)
            return;

        // The external texture wraps a pointer obtained from this player, so the textures go
        // before the player is disposed.
        ReleaseVlcTextures();
        m_MediaPlayer.Dispose();
        m_MediaPlayer = null;
    }

    /// <summary>
    /// Acts only when both sizes are nonzero and the player hands back a new, valid frame pointer;
    /// otherwise nothing changes and Update tries again next frame.
    /// </summary>
    private void ResizeOutputTextures(uint px, uint py)
    {
        var texptr = m_MediaPlayer.GetTexture(px, py, out var updated);
        if (px != 0 && py != 0 && updated && texptr != System.IntPtr.Zero)
        {
            ReleaseVlcTextures();

            // The size is recorded before any swap, so it keeps matching what the player reports:
            // a 1920x1080 BottomRight video gets a 1080x1920 texture but records 1920x1080.
            _vlcRequestedWidth = px;
            _vlcRequestedHeight = py;
            var videoOrientation = GetVideoOrientation();

            if (videoOrientation == VideoOrientation.BottomRight)
                (px, py) = (py, px);

            _vlcTexture = Texture2D.CreateExternalTexture((int)px, (int)py, TextureFormat.RGBA32, false, true, texptr);
            // The copy target matches the external texture's size and has no depth buffer.
            m_Texture = new RenderTexture(_vlcTexture.width, _vlcTexture.height, 0, RenderTextureFormat.ARGB32);
            
            if (m_CanvasScreen != null)
                m_CanvasScreen.texture = m_Texture;
        }
    }

    private List<MediaTrack> ConvertMediaTrackList(MediaTrackList tracklist)
    {
        if (tracklist == null)
            return new List<MediaTrack>();
        // The list is pre-sized to the native count, and each track is copied by index.
        var tracks = new List<MediaTrack>((int)tracklist.Count);
        for (uint i = 0; i < tracklist.Count; i++)
            tracks.Add(tracklist[i]);
        return tracks;
    }

    private void Log(object message)
    {
        // Both these messages and the library's own lines appear only when m_LogToConsole is set.
        if (m_LogToConsole)
            Debug.Log(message);
    }
}
