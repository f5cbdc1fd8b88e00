/*
 * Shows one notification. Ok marks it read by id and destroys the object.
 */
using Bramevex.Management;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// This class handles the notifications UI object
/// </summary>
public class UINotification : MonoBehaviour
{
    private Bramevex.Core.Notification notif;

    public Text message;
    public Button ok;
    public void Init(Bramevex.Core.Notification _notif)
    {
        notif = _notif;
        message.text = notif.message;
        // Each Init call adds one more listener.
        ok.onClick.AddListener(() =>
        {
            NotificationManager.Instance.readNotification(notif.id);
            Destroy(gameObject);
        });
    }
}
