using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Persistent singleton for the profile screen; a later copy destroys itself in Awake, so only the
/// first instance survives scene loads.
/// </summary>
public class PlayerProfile : MonoBehaviour
{
    private GameDataManager gameDataManager;

    [Header("Top Section")]
    [SerializeField] private GameObject Profile;
    [SerializeField] private GameObject Inbox;
    [SerializeField] private Button ExitButton;
    [SerializeField] private Button SaveButton;
    public TMP_Text usernameText;
    [SerializeField] private TMP_Text userIDText;
    [SerializeField] private TMP_Text lowerXPText;
    [SerializeField] private TMP_Text upperXPText;
    public Image XPBar;  // This is the XP bar UI element (Image)
    [SerializeField] private RawImage ProfileImage;

    public static PlayerProfile instance;

    [Header("Bottom Section")]
    [SerializeField] private GameObject UserNameChangeCanvas;
    [SerializeField] private TextMeshProUGUI Txt_ProfileName;

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        // Init runs even on a copy that was just scheduled for destruction, so every copy needs
        // its Profile and Inbox references wired.
        Init();
    }

    private void Start()
    {
        if (gameDataManager == null)
        {
            gameDataManager = GameDataManager.instance;
        }

        // Start reads GameDataManager.instance, so that manager must already exist when this
        // object starts.
        DisplayPlayerDetails();

        gameDataManager.DownloadProfileImage(gameDataManager.DataHolder.data.img_url);
        // The image callback is assigned after the download starts; a download that completes at
        // once will not reach SetProfileImage.
        gameDataManager.SetProfileImageDelegate = SetProfileImage;
    }

    private void OnEnable()
    {
        // Resets the view on enable and on disable so the profile tab is always the one showing
        // when the screen reopens.
        Init();
    }

    private void OnDisable()
    {
        Init();
    }

    private void Init()
    {
        Inbox.SetActive(false);
        Profile.SetActive(true);
    }

    public void DisplayPlayerDetails()
    {
        gameDataManager = GameDataManager.instance;

        // Set username and user ID text
        usernameText.text = gameDataManager.DataHolder.data.username;
        userIDText.text = gameDataManager.DataHolder.data.user_id;

        // Get current XP, next XP reward, and previous XP reward
        float currentXP = gameDataManager.DataHolder.data.player_profile.xp.current_xp;
        float nextXPReward = gameDataManager.DataHolder.data.player_profile.xp.next_xp_reward;
        float previousXPReward = gameDataManager.DataHolder.data.player_profile.xp.previous_xp_reward;

        // Set the XP display text
        lowerXPText.text = previousXPReward.ToString();
        upperXPText.text = nextXPReward.ToString();

        // Calculate XP progress
        float xpProgress = (currentXP - previousXPReward) / (nextXPReward - previousXPReward);

        // Update the XP bar (assuming XPBar is an Image component)
        XPBar.fillAmount = xpProgress;  // Update fill amount based on current XP progress
    }

    private void SetProfileImage(Texture2D texture)
    {
        ProfileImage.texture = texture;
    }

    public void Clicked_Profile()
    {
        Profile.SetActive(true);
        Inbox.SetActive(false);
    }

    public void Clicked_Inbox()
    {
        Profile.SetActive(false);
        Inbox.SetActive(true);
    }

    public void SendUserName()
    {
        Debug.Log(".........................................................Button Triggered");
        StartCoroutine(Cor_SendUserName());
    }

    IEnumerator Cor_SendUserName()
    {
        // Buttons stay disabled until the save is refused or answered.
        if (SaveButton != null) SaveButton.interactable = false;
        if (ExitButton != null) ExitButton.interactable = false;

        gameDataManager = GameDataManager.instance;
        if (gameDataManager == null)
        {
            Debug.LogError("GameDataManager is not initialized!");
            yield break;
        }

        WWWForm form = new WWWForm();

        // Make sure the username is not empty and is properly populated
        string userName = usernameText != null ? usernameText.text : "";  // Safe check
        // The name comes from the displayed label, so UsernameEdit must write the new text there
        // before calling SendUserName.
        form.AddField("username", userName);

        // Ensure the username is not empty
        if (string.IsNullOrEmpty(userName))
        {
            Debug.LogError("Username is empty!");
            if (SaveButton != null) SaveButton.interactable = true;
            if (ExitButton != null) ExitButton.interactable = true;
            yield break;
        }

        using UnityEngine.Networking.UnityWebRequest webRequest = UnityEngine.Networking.UnityWebRequest.Post(gameDataManager.Link.Link_SaveProfileImage() + gameDataManager.DataHolder.data._id, form);
        webRequest.SetRequestHeader("Authorization", "Bearer " + gameDataManager.DataHolder.access_token);
        yield return webRequest.SendWebRequest();
        // The loading screen appears only after the request finishes.
        LoadingCanvas.Instance.EnableGearLoadingScreen();

        if (webRequest.result == UnityEngine.Networking.UnityWebRequest.Result.Success && webRequest.responseCode == 200)
        {
            Debug.Log("......Player Profile API Called Sucessfull");

            // Update profile data and refresh UI
            gameDataManager.UpdateProfile();
            gameDataManager.RefreshUI();

            // Optionally wait for UI to update
            yield return new WaitForSeconds(3);
            DisplayPlayerDetails();
        }

        // Re-enable buttons
        if (SaveButton != null) SaveButton.interactable = true;
        if (ExitButton != null) ExitButton.interactable = true;
        LoadingCanvas.Instance.DisableAllLoadingScreens();
    }

    public void Logout()
    {
        // Clear PlayerPrefs (includes player data)
        PlayerPrefs.DeleteKey("Token");
        PlayerPrefs.DeleteKey("UserName");
        PlayerPrefs.DeleteKey("UserId");
        PlayerPrefs.DeleteKey("UserProgressId");
        PlayerPrefs.DeleteKey("WalletAddress");
        PlayerPrefs.Save();  // Don't forget to save the changes

        // Optionally, you can hide the player profile UI or notify the user that they are logged out.
        gameObject.SetActive(false);
        Destroy(gameObject);

        // Reloads scene index 0; this object is destroyed, so a copy in a loaded scene takes its
        // place.
        SceneManager.LoadScene(0);

    }

    public class empty
    {
        public string result;
    }
}
