/*
 * Shows the biome texture from the sector keeper in a RawImage and stamps the player's position on
 * it in black each frame. The first Update does the setup and marks the component initialized.
 * Every later Update only draws.
 */
using UnityEngine;
using UnityEngine.UI;
using WorldGenerator;

public class DebugMinimap : MonoBehaviour
{
    RawImage map;
    bool initialized;

    Texture2D mapTexture;
    GameObject player;

    // Use this for initialization
    void Awake()
    {
        map = GetComponent<RawImage>();
    }

    // Update is called once per frame
    void Update()
    {
        if (initialized)
        {
            UpdateMap();
        }
        else
        {
            TryToInit();
        }
    }

    void TryToInit()
    {
        SectorKeeper sectorKeeper = WorldSupervisor.instance.sectorKeeper;

        // The texture is kept in mapTexture so that later frames draw on the same one.
        map.texture = mapTexture =  sectorKeeper.GetBiomTextureCopy();

        player = WorldSupervisor.instance.GetPlayerObject();

        initialized = true;

    }

    void UpdateMap()
    {
        if (player == null)
        {
            return;
        }

        var dataPos = WorldSupervisor.instance.GetDataPosition(player.transform.position);

        // Draws a plus of five pixels around the position. For (10,20) that is (10,20), (11,20),
        // (9,20), (10,21) and (10,19). Old marks are never cleared, so the player's path stays
        // visible.
        mapTexture.SetPixel(dataPos.x, dataPos.y, Color.black);
        mapTexture.SetPixel(dataPos.x+1, dataPos.y, Color.black);
        mapTexture.SetPixel(dataPos.x-1, dataPos.y, Color.black);
        mapTexture.SetPixel(dataPos.x, dataPos.y+1, Color.black);
        mapTexture.SetPixel(dataPos.x, dataPos.y-1, Color.black);

        // Apply uploads the pixel changes so the image shows them.
        mapTexture.Apply();

        map.texture = mapTexture;
    }
}
