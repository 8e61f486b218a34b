/*
 * Controls the inbox window and its pages. Show requires authentication, turns on the GUI camera
 * and calls OnEnable directly; Refresh then picks a tab by sending it OnClick. OpenChat and
 * OpenNews swap pages, and OnBack steps back from chat to the page it came from, from news details
 * to news, and otherwise closes like OnClose. Offline, Refresh hides every page and clears the GUI
 * stack.
 */
using UnityEngine;

public class InboxUIHandler : MonoBehaviour
{

    /// <summary>
    /// Static, so it is shared; Show sets it and OnBack or OnClose clear it.
    /// </summary>
    public static bool isVisible;
    static InboxUIHandler _instance;

    public GameObject guiCamera;
    public GameObject globalChatRoom;
    public InboxPage inbox;
    public FriendsPage friends;
    public NewsPage news;
    public NewsDetails newsDetails;
    public SettingsPage settings;
    public InboxChatRoom chatRoom;
    public GameObject globalChatButton;
    public GameObject inboxButton;
    public GameObject friendsReqButton;
    public GameObject newsButton;
    public Transform tabs;
    private GameObject lastTabSelected;
    public GameObject adBannerBg;
    public GameObject bgGarage;
    public static InboxUIHandler instance
    {
        get
        {
            // Looked up once with FindObjectOfType and cached until that object is destroyed.
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(InboxUIHandler)) as InboxUIHandler;
            }
            return _instance;
        }
    }

    /// <summary>
    /// True when Refresh opened a tab because of unread content; cleared on disable and on the
    /// global chat fallback.
    /// </summary>
    public bool enableInboxTab;

    void OnEnable()
    {
        Refresh();
    }

    void OnDisable()
    {
        Reset();
        enableInboxTab = false;
        HideAd();
    }

    public void Refresh()
    {
        // Does nothing while this object is inactive.
        if (!gameObject.activeSelf)
            return;
        if (NetworkChecker.CheckInternetConnection())
        {
            // Every tab's activateOnStart is cleared first, so only the chosen tab is left true.
            foreach (Tab tab in tabs.GetComponentsInChildren<Tab>())
                tab.activateOnStart = false;
            if (lastTabSelected != null)
            {
                lastTabSelected.GetComponent<Tab>().activateOnStart = true;
                lastTabSelected.SendMessage("OnClick");
            }
            else if (InboxManager.instance.totalUnreadMsgsCount > 0)
            {
                if (ChatView.instance != null && ChatView.instance.anchor != null)
                    ChatView.instance.anchor.SetActive(false);
                enableInboxTab = true;
                inboxButton.GetComponent<Tab>().activateOnStart = true;
                inboxButton.SendMessage("OnClick");
            }
            else if (InboxManager.instance.totalRequestsCount > 0)
            {
                if (ChatView.instance != null && ChatView.instance.anchor != null)
                    ChatView.instance.anchor.SetActive(false);
                enableInboxTab = true;
                friendsReqButton.GetComponent<Tab>().activateOnStart = true;
                friendsReqButton.SendMessage("OnClick");
            }
            else if (InboxManager.instance.totalUnreadNewsCount > 0)
            {
                if (ChatView.instance != null && ChatView.instance.anchor != null)
                    ChatView.instance.anchor.SetActive(false);
                enableInboxTab = true;
                newsButton.GetComponent<Tab>().activateOnStart = true;
                newsButton.SendMessage("OnClick");
            }
            else
            {
                enableInboxTab = false;
                globalChatButton.GetComponent<Tab>().activateOnStart = true;
                globalChatButton.SendMessage("OnClick");
            }
        }
        else
        {
            // Offline, the progress popup is removed, all pages are hidden and the GUI stack is
            // cleared.
            GuiManager.DestroyLastProgress();
            DisableAll();
            GuiManager.ClearGui();
        }
    }

    void CloseChatView()
    {
        if (ChatView.instance)
        {
            ChatView.instance.anchor.SetActive(false);
        }
    }

    public void DisableAll()
    {        
        globalChatRoom.gameObject.SetActive(false);
        inbox.gameObject.SetActive(false);
        friends.gameObject.SetActive(false);
        news.gameObject.SetActive(false);
        newsDetails.gameObject.SetActive(false);
        settings.gameObject.SetActive(false);
        chatRoom.gameObject.SetActive(false);
    }

    void OnTabSelect(GameObject tab)
    {
        // Remembered so a later Refresh reopens this tab; Reset then hides the chat room and news
        // details.
        lastTabSelected = tab;
        if (tab == globalChatButton)
        {
            if (ChatView.instance != null)
                ChatView.instance.Drag(Vector2.zero);
        }
        Reset();
    }

    public void OpenChat(IMResponeFriend frnd, GameObject page)
    {
        // The calling page is stored so CloseChat can show it again.
        lastPage = page;
        DisableAll();
        chatRoom.gameObject.SetActive(true);
        chatRoom.LoadChat(frnd, InboxManager.instance.GetUserMessages(frnd.friendID));
    }

    GameObject lastPage;
    public void CloseChat()
    {
        chatRoom.gameObject.SetActive(false);
        if (lastPage != null)
            lastPage.SetActive(true);
    }

    public void OpenNews(IMNews news)
    {
        DisableAll();
        newsDetails.Setup(news);
        // The item is marked read as soon as it is opened.
        InboxManager.instance.MarkNewsAsRead(news);
    }

    public void Reset()
    {
        chatRoom.gameObject.SetActive(false);
        newsDetails.gameObject.SetActive(false);
    }
    // ------------------------ :: UI operations :: --------------------------
    public void Show()
    {
        // Unauthenticated users are asked to sign in and nothing opens.
        if (!InboxManager.instance.authenticated)
        {
            NetworkChecker.Instance.AskSignIn();
            return;
        }
        if (isVisible)
        {
            // When already visible, the remembered tab is dropped, so Refresh falls back to the
            // priority order.
            lastTabSelected = null;
            Refresh(); // use last visited tab if any
            return;
        }
        GuiManager.ClearGui();
        guiCamera.SetActive(true);
        isVisible = true;
        // OnEnable is called directly so Refresh runs even if this object was already enabled.
        OnEnable();
        ShowAd();
    }

    void ShowAd()
    {
        bool isGarage = NetworkChecker.IsGarage(Application.loadedLevelName);
        if (isGarage)
        {
            // The banner is shown one second later through Invoke, and only in the garage when a
            // top banner is available and allowed.
            if (AdManager.IsBannerAdAvailable(GoogleMobileAds.Api.AdPosition.Top) && AdManager.ShouldShowPMBannerAds())
            {
                Invoke("ShowBannerAd", 1f);
                adBannerBg.SetActive(true);
            }
            else
                adBannerBg.SetActive(false);
            bgGarage.SetActive(true);
        }
        else
        {
            adBannerBg.SetActive(false);
            bgGarage.SetActive(false);
        }
    }

    void ShowBannerAd()
    {
        AdManager.ShowPMBannerAd(GoogleMobileAds.Api.AdPosition.Top);
    }

    void HideAd()
    {
        // Outside the garage no banner is destroyed.
        bool isGarage = NetworkChecker.IsGarage(Application.loadedLevelName);
        if (isGarage)
        {
            AdManager.DestroyBannerAd();
        }
    }

    public void OnBack()
    {
        if (chatRoom.gameObject.activeSelf)
        {
            CloseChat();
        }
        else if (newsDetails.gameObject.activeSelf)
        {
            newsDetails.gameObject.SetActive(false);
            news.gameObject.SetActive(true);
        }
        else
        {
            // Final step closes the window: same as OnClose, and the other chat is re-enabled when
            // its manager exists.
            guiCamera.SetActive(false);
			isVisible = false;
            OnDisable();
            if (GUIManager.instance != null)
                GUIManager.instance.EnableChat();
        }
    }

    public void OnClose()
    {
        guiCamera.SetActive(false);
        isVisible = false;
        OnDisable();
        if (GUIManager.instance != null)
            GUIManager.instance.EnableChat();
    }
}
