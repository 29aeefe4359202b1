/*
 * Drives a single popup panel. The public overloads route either to a one-button Ok layout or to a
 * two-button Yes/No layout, and each layout plays a beep, fills the labels and stores the
 * callbacks. The click handlers run the matching stored callback, then clear both callbacks and
 * hide the panel. Because there is only one panel, a new message overwrites the texts and
 * callbacks of one that is still open.
 */
using UnityEngine;

public class MessagePopupManager : MonoBehaviour
{
    #region Callbacks
    public delegate void CallbackFunction();
    #endregion
    #region Member Variables
    public static MessagePopupManager Instance;

    private CallbackFunction StoredYesFunction;
    private CallbackFunction StoredNoFunction;

    public GameObject Container;

    public UILabel TitleLabel;

    public UILabel BodyLabel;

    public GameObject YesContainer, NoContainer, OkContainer;
    public UILabel YesLabel, NoLabel, OkLabel;
    #endregion
    #region Member Functions
    private void Awake()
    {
        // Keeps the first instance as the singleton.
        Instance = (Instance == null) ? this : Instance;
    }

    public void ShowMessage(string Title, string Body)
    {
        ShowStandardMessage(Title, Body, null, "Ok");
    }

    public void ShowMessage(string Title, string Body, CallbackFunction Y)
    {
        ShowStandardMessage(Title, Body, Y);
    }

    public void ShowMessage(string Title, string Body, CallbackFunction Y, string ConfirmString)
    {
        ShowStandardMessage(Title, Body, Y, ConfirmString);
    }

    public void ShowMessage(string Title, string Body, CallbackFunction Y, CallbackFunction N)
    {
        ShowQuestionMessage(Title, Body, Y, N, "Yes", "No");
    }

    public void ShowMessage(string Title, string Body, CallbackFunction Y, CallbackFunction N, string YesString, string NoString)
    {
        ShowQuestionMessage(Title, Body, Y, N, YesString, NoString);
    }

    void ShowStandardMessage(string Title, string Body, CallbackFunction Y = null, string ConfirmString = "Ok")
    {
        SoundManager.Instance.PlaySound(SoundManager.SoundList.NotificationBeep, 1, 1, false);

        Container.SetActive(true);

        TitleLabel.text = Title;
        BodyLabel.text = Body;

        YesContainer.SetActive(false);
        NoContainer.SetActive(false);
        OkContainer.SetActive(true);
        OkLabel.text = ConfirmString;

        // The single Ok layout keeps its callback in the yes slot, which OnYesClick runs; the no
        // slot is not touched here.
        StoredYesFunction = Y;
    }

    void ShowQuestionMessage(string Title, string Body, CallbackFunction Y, CallbackFunction N, string YesString = "Yes", string NoString = "No")
    {
        SoundManager.Instance.PlaySound(SoundManager.SoundList.NotificationBeep, 1, 1, false);

        Container.SetActive(true);

        TitleLabel.text = Title;
        BodyLabel.text = Body;

        YesContainer.SetActive(true);
        NoContainer.SetActive(true);
        OkContainer.SetActive(false);

        YesLabel.text = YesString;
        NoLabel.text = NoString;

        StoredYesFunction = Y;
        StoredNoFunction = N;
    }

    public void OnYesClick()
    {
        // A null callback is allowed, and the panel still closes.
        if (StoredYesFunction != null)
        {
            StoredYesFunction();
        }

        CleanupStoredFunctions();
    }

    public void OnNoClick()
    {
        if (StoredNoFunction != null)
        {
            StoredNoFunction();
        }

        CleanupStoredFunctions();
    }

    /// <summary>
    /// Both slots are cleared after any click, so a callback cannot fire again from a later click.
    /// </summary>
    void CleanupStoredFunctions()
    {
        StoredYesFunction = null;
        StoredNoFunction = null;
        Container.SetActive(false);
    }
    #endregion
}
