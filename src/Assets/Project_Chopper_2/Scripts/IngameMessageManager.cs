/*
 * Shows queued messages one at a time in a single label, each for its own display time.
 * ShowMessage enqueues a message and starts it at once only if the label is hidden. Update counts
 * down while the label is shown and at zero takes the next message, or hides the label when the
 * queue is empty. Awake hides the label, so MessageLabel must be assigned first.
 */
using System.Collections.Generic;
using UnityEngine;

public class IngameMessageManager : MonoBehaviour
{
    #region Member Variables
    public static IngameMessageManager Instance;

    public UILabel MessageLabel;

    private Queue<KeyValuePair<string, float>> QueuedMessages = new Queue<KeyValuePair<string, float>>();

    private float DisplayTimeLeft;
    #endregion

    #region Member Functions
    private void Awake()
    {
        Instance = (Instance == null) ? this : Instance;
        MessageLabel.gameObject.SetActive(false);
    }

    // The label has no alpha to fade and nothing reads the flag, so FadeTime and Unused are only accepted
    public void ShowMessage(string Message, float DisplayTime = 5.0f, float FadeTime = 1.0f, bool Unused = false)
    {
        QueuedMessages.Enqueue(new KeyValuePair<string, float>(Message, DisplayTime));

        if (!MessageLabel.gameObject.activeSelf)
        {
            ShowNextMessage();
        }
    }

    private void Update()
    {
        if (!MessageLabel.gameObject.activeSelf)
        {
            return;
        }

        DisplayTimeLeft -= Time.deltaTime;
        if (DisplayTimeLeft <= 0)
        {
            ShowNextMessage();
        }
    }

    private void ShowNextMessage()
    {
        if (QueuedMessages.Count == 0)
        {
            MessageLabel.gameObject.SetActive(false);
            return;
        }

        KeyValuePair<string, float> NextMessage = QueuedMessages.Dequeue();
        MessageLabel.text = NextMessage.Key;
        // Any overshoot below zero is dropped, and each message gets its full time.
        DisplayTimeLeft = NextMessage.Value;
        MessageLabel.gameObject.SetActive(true);
    }
    #endregion
}
