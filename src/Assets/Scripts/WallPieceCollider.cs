/*
 * Shrinks the linked wall piece on every physics step that a Roach-tagged object stays in contact.
 */
using UnityEngine;

public class WallPieceCollider : MonoBehaviour
{
    [SerializeField] private WallPiece m_WallPiece;

    private void OnCollisionStay2D(Collision2D collision)
    {
        if (collision.gameObject.tag == "Roach")
        {
            m_WallPiece.OnRoachCollision();
        }
    }
}
