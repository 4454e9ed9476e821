/*
 * Builds the vertical stack of platforms the player descends for the current level and places the
 * player above its top. Start runs the first build, and interfaceController calls CreateMap again
 * after a retry, a skip or a finished level. Tower height grows with the stored LVL and is kept in
 * levelHeight, which the UI's progress bar reads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class mapGenerator : MonoBehaviour
{
    public List<GameObject> platformsObj = new List<GameObject>();
    public List<Material> platformMats = new List<Material>();
    public Material blackmaterial;

    public float platformRotation = 1.5f;
    public float maxPlatformMultiplier = 2.5f;
    public float platformHeight = 0.5f;
    public float platformPadding = 0.2f;
    public float initialHeight = 15f;
    public float heightBylevel = 2f;
    public int BlackPlatformChance = 20;
    public GameObject middleAxis;

    public interfaceController UI;
    public backgroundController back;
    public GameStatus gameStatus;

    public GameObject playerFollower1, playerFollower2;

    public List<GameObject> allBlocks = new List<GameObject>();
    private Vector3 lastPos;
    public float levelHeight;

    private playerController player;

    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player").GetComponent<playerController>();
        // Clears any leftover pause and gives LVL a default of 1 before the first build reads it.
        Time.timeScale = 1f;

        if (!PlayerPrefs.HasKey("LVL"))
            PlayerPrefs.SetInt("LVL", 1);

        StartCoroutine(CreateMap());
    }

    void Update()
    {

    }

    public IEnumerator CreateMap()
    {
        playerFollower1.SetActive(false);
        playerFollower2.SetActive(false);
        // Old objects are found by tag, and Destroy takes effect at the end of the frame. Emptying
        // allBlocks first means the list holds only the new platforms.
        allBlocks.Clear();

        foreach (GameObject o in GameObject.FindGameObjectsWithTag("platform"))
            Destroy(o);

        foreach (GameObject o in GameObject.FindGameObjectsWithTag("block"))
            Destroy(o);

        var platformToSpawn = platformsObj[Random.Range(0, platformsObj.Count)];
        // Height grows linearly: LVL 5 with the defaults gives 15 + 5 * 2 = 25.
        levelHeight = initialHeight + (PlayerPrefs.GetInt("LVL") * heightBylevel);
        lastPos = new Vector3(0f, levelHeight, 0f);
        Vector3 platformRotated = new Vector3();
        var platformColor = platformMats[Random.Range(0, platformMats.Count)];

        // Platforms step down by platformHeight + platformPadding (0.7 by default) while y stays
        // above 0. From 25 this places 36 platforms, the lowest at 0.5, each turned
        // platformRotation degrees more than the one above.
        while (lastPos.y > 0)
        {
            allBlocks.Add(Instantiate(platformToSpawn, lastPos, Quaternion.identity));
            allBlocks[allBlocks.Count - 1].transform.eulerAngles = platformRotated;

            // A platform is black when Random.Range(0, 100), which yields 0 to 99, is below
            // BlackPlatformChance, so 20 gives a 20% chance.
            allBlocks[allBlocks.Count - 1].GetComponent<parentBlockController>().SetUnitsMaterials(platformColor, blackmaterial, BlackPlatformChance > Random.Range(0, 100));

            Instantiate(middleAxis, lastPos, Quaternion.identity);

            lastPos = new Vector3(0, lastPos.y - platformHeight - platformPadding, 0);

            platformRotated.y += platformRotation;
        }

        // The player starts maxBouceHeight above the top platform, falling, with points reset. The
        // followers are moved while inactive and switched back on afterwards.
        player.transform.position = new Vector3(2, levelHeight + player.maxBouceHeight, 0);
        player.currentPoints = 0;
        player.lastPoint = -10f;

        playerFollower1.transform.position = player.transform.position;
        playerFollower2.transform.position = player.transform.position;

        back.ChangeBackgroundImage();
        UI.DrawLevelInfo();

        player.bounceBlockPos = new Vector3(player.gameObject.transform.position.x, levelHeight, player.gameObject.transform.position.z);
        player.bouncePos = player.gameObject.transform.position;
        player.isFalling = true;
        player.isMoving = false;
        player.isAlive = true;

        playerFollower1.SetActive(true);
        playerFollower2.SetActive(true);

        // All the work happens before this single yield, so StartCoroutine completes the build
        // immediately within the calling frame.
        yield return null;
    }
}
