/*
 * Sends OnPlayerTriggerEnter and OnPlayerTriggerExit messages to the destination object when the
 * player's collider enters or leaves this trigger, passing this component. A destination without
 * those methods is skipped without error.
 */
using UnityEngine;

public class PlayerTrigger : MonoBehaviour
{
    public GameObject destination;

    void OnTriggerEnter(Collider c)
    {
        if (Player.Instance.IsPlayerCollider(c))
        {
            destination.SendMessage("OnPlayerTriggerEnter", this, SendMessageOptions.DontRequireReceiver);
        }
    }

    void OnTriggerExit(Collider c)
    {
        if (Player.Instance.IsPlayerCollider(c))
        {
            destination.SendMessage("OnPlayerTriggerExit", this, SendMessageOptions.DontRequireReceiver);
        }
    }
}
