using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Switches between a read-only label and an input field for renaming the player, then saves the
/// name and forwards it to PlayerProfile.
/// </summary>
public class UsernameEdit : MonoBehaviour
{
    public TextMeshProUGUI usernameText;          // TMP for displaying the username
    public TMP_InputField usernameInput;          // TMP Input Field for editing the username
    public Button editButton;                     // Button to trigger edit mode
    public PlayerProfile playerProfile;           // Reference to PlayerProfile script to trigger API

    /// <summary>
    /// The listeners are added in Start, so a second Start on the same component would register
    /// each handler twice.
    /// </summary>
    private void Start()
    {
        // Disable input field initially
        usernameInput.gameObject.SetActive(false);

        // Add listener for when the edit button is clicked
        editButton.onClick.AddListener(EnableEditing);

        // Add listener for the input field submission
        usernameInput.onSubmit.AddListener(SaveUsername);
    }

    private void EnableEditing()
    {
        // Show the input field and pre-fill it with the current username
        usernameInput.text = usernameText.text;
        usernameText.gameObject.SetActive(false);  // Hide the text
        usernameInput.gameObject.SetActive(true);  // Show the input field
        usernameInput.ActivateInputField();        // Focus on the input field
    }

    private void SaveUsername(string newUsername)
    {
        // Save the new username in PlayerPrefs
        PlayerPrefs.SetString("UserName", newUsername);
        PlayerPrefs.Save();

        // Update the text field and hide the input field
        usernameText.text = newUsername;
        usernameInput.gameObject.SetActive(false);  // Hide input field
        usernameText.gameObject.SetActive(true);    // Show username text

        // Trigger PlayerProfile API call
        if (playerProfile != null)
        {
            playerProfile.SendUserName();  // Call SendUserName to update the profile
        }
        else
        {
            Debug.LogWarning("PlayerProfile reference is missing in UsernameEdit!");
        }
    }
}
