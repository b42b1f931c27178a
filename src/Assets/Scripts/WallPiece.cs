/*
 * Keeps one wall segment whose thickness is the y scale of wallPiece. The player entering the
 * trigger adds WALL_GROW_INCREMENT, and roach contact removes the same amount. At 0.01 or less the
 * collider and mesh switch off until the next growth switches them back on.
 */
using UnityEngine;

public class WallPiece : MonoBehaviour
{
    [SerializeField] private BoxCollider2D playerTrigger;
    [SerializeField] private Transform wallPiece;
    [SerializeField] private AudioSource smashAudioSource;
    private MeshRenderer m_MeshRenderer;
    private float Thickness { get => wallPiece.localScale.y; }

    private void Awake()
    {
        m_MeshRenderer = wallPiece.GetComponentInChildren<MeshRenderer>();
    }

    private void Start()
    {
        // Default start is 0.1 times 4, or 0.4, so four roach hits bring it to about 0 and disable
        // it.
        SetThickness(Services.gameManager.WALL_GROW_INCREMENT * Services.gameManager.STARTING_INCREMENTS);
    }

    public void OnPlayerEnteredTrigger()
    {
        GrowWallPiece();
    }

    public void OnRoachCollision()
    {
        ShrinkWallPiece();
    }

    void GrowWallPiece()
    {
        Services.gameManager.PlayHammerAudio();
        SetWallPieceActive(true);
        SetThickness(Thickness + Services.gameManager.WALL_GROW_INCREMENT);
    }

    void ShrinkWallPiece()
    {
        smashAudioSource.Play();

        SetThickness(Thickness - Services.gameManager.WALL_GROW_INCREMENT);

        if (Thickness <= 0.01f)
        {
            SetWallPieceActive(false);
        }
    }

    void SetThickness(float newThickness)
    {
        Vector3 vector = wallPiece.localScale;
        vector.y = newThickness;
        wallPiece.localScale = vector;

        vector = wallPiece.localPosition;
        vector.y = -wallPiece.localScale.y * 0.5f;
        wallPiece.localPosition = vector;

        // Tiling y at thickness/0.33 keeps texture density fixed; 0.4 gives about 1.2 repeats.
        // Reading .material gives this renderer its own material copy.
        m_MeshRenderer.material.mainTextureScale = new Vector2(1f, newThickness / 0.33f);
    }

    void SetWallPieceActive(bool value)
    {
        wallPiece.GetComponentInChildren<BoxCollider2D>().enabled = value;
        wallPiece.GetComponentInChildren<MeshRenderer>().enabled = value;
    }
}
