/*
 * Grows the parent WallPiece and cycles the player's hammer sprite when a Player-tagged collider
 * enters this trigger, but only during gameplay.
 */
using UnityEngine;

public class WallPieceTrigger : MonoBehaviour
{
    private WallPiece m_WallPiece;

    private void Start()
    {
        m_WallPiece = GetComponentInParent<WallPiece>();
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (Services.gameManager.state != GameManager.State.Gameplay)
        {
            return;
        }

        if (collider.tag == "Player")
        {
            m_WallPiece.OnPlayerEnteredTrigger();
            Services.player.CycleSprite();
        }
    }
}
