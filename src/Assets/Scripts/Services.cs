/*
 * Global static references to the game manager and player, filled by GameManager.Awake.
 */
using UnityEngine;

public class Services
{
    public static GameManager gameManager;
    public static Player player;
}
