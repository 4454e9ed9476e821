/*
 * Drives a player object that bounces above the highest surviving platform and dives downward
 * while a touch or mouse button is held. Update turns presses into InitMovement, which starts the
 * MovePlayer descent coroutine, and releases into EndMovement, which sets the floor and apex that
 * the endless Bounce coroutine eases between. Both coroutines read the shared isAlive and isMoving
 * flags, so Bounce moves the object only while MovePlayer is not. PowerOn speeds up descents for a
 * set time and sets cantDie, then restores the speed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using UnityEngine;

public class playerController : MonoBehaviour
{
    public bool isMoving;
    public interfaceController UI;
	public GameObject splashEffect;
	public mapGenerator mapGen;
	public Vector3 bouncePos;
	public Vector3 bounceBlockPos;
	public bool isAlive = true;
	public float playerSpeed = 2.0f;
	public float maxBouceHeight = 5;
	public float bounceSpeed = 2;
	public bool isFalling = true;
	/// <summary>
	/// Timestamps start at -50, far before any real Time.time, so they read as long past until the
	/// first press or release.
	/// </summary>
	public float pressStarted = -50;
	public float releaseStarted = -50;
    public bool WaitingMap;
    public List<Material> allSpecialSkins = new List<Material>();
    public GameObject fallEffect;
    private ParticleSystem PS;
    private ParticleSystem.EmissionModule PSE;

    public GameObject fireEffect;
    public bool cantDie;
    private ParticleSystem PSF;
    private ParticleSystem.EmissionModule PSEF;
    public AudioClip soundIgnite;

    public int currentPoints;
    public float lastPoint = -10;

    public float powerStarted = -50;
    public float powerSpeedIncrement = 2.5f;
    public float powerDuration = 2.0f;
    public Material standardSkin; //for skins

    // Start is called before the first frame update
    void Start()
    {
		// Emission is disabled but both systems are played, so later toggling the enabled flag
		// alone shows or hides particles.
		isMoving = false;
		StartCoroutine(Bounce());
        PS = fallEffect.GetComponent<ParticleSystem>();
        PSE = PS.emission;
        PSE.enabled = false;
        PS.Play();

        PSF = fireEffect.GetComponent<ParticleSystem>();
        PSEF = PSF.emission;
        PSEF.enabled = false;
        PSF.Play();

        LoadPlayerSkin();


	}

    //function to load skin color
    public void LoadPlayerSkin()
    {
        // SKIN values up to 5 tint the standard material; higher values index allSpecialSkins from
        // zero, so SKIN 7 picks element 1.
        if(PlayerPrefs.GetInt("SKIN") <= 5)
        {
            GetComponent<Renderer>().material = standardSkin;
            GetComponent<Renderer>().material.color = Core.GetSkinColor(PlayerPrefs.GetInt("SKIN"));
        }
        else
        {
            GetComponent<Renderer>().material = allSpecialSkins[PlayerPrefs.GetInt("SKIN") - 6];
        }
    }


    void Update()
    {
        // Fall particles follow isAlive and isMoving every frame, so they also stop on death
        // without a release.
        if (!PSE.enabled && isAlive && isMoving)
        {
            PSE.enabled = true;
        }
        if (PSE.enabled && (!isAlive || !isMoving))
        {
            PSE.enabled = false;
        }
		// Presses require isAlive but releases do not, so a release after death still clears
		// isMoving and resets the bounce.
		foreach (Touch touch in Input.touches)
		{
			if (touch.phase == TouchPhase.Began && isAlive && mapGen.gameStatus == GameStatus.Playing)
				InitMovement();
			if (touch.phase == TouchPhase.Ended && mapGen.gameStatus == GameStatus.Playing)
				EndMovement();
		}
		if (Input.GetMouseButtonDown(0) && isAlive && mapGen.gameStatus == GameStatus.Playing)
        {
            InitMovement();
        }
        if (Input.GetMouseButtonUp(0) && mapGen.gameStatus == GameStatus.Playing)
        {
            EndMovement();
        }
        // Keeps y at 0.5 or above.
        if (transform.position.y <= 0.5f)
            transform.position = new Vector3(transform.position.x, 0.5f, transform.position.z);
    }

    void InitMovement()
	{
		if (isAlive)
			pressStarted = Time.time - UI.getPowerTimeOnHold();
		isMoving = true;
		StartCoroutine(MovePlayer());
        PSE.enabled = true;
	}

	void EndMovement()
	{
		if (isMoving && isAlive)
		releaseStarted = Time.time;
		isMoving = false;
		// The floor becomes the highest y among platform-tagged objects not yet destroyed, or 0.5
		// if none remain. The apex is maxBouceHeight above it, so a top platform at 3 gives an
		// apex of 8. Setting isFalling makes Bounce drop to the floor first.
		isFalling = true;
		bounceBlockPos.y = GameObject.FindGameObjectsWithTag("platform").Where(b => !b.GetComponent<parentBlockController>().destroyed).Count() > 0 ?
			GameObject.FindGameObjectsWithTag("platform").Where(b => !b.GetComponent<parentBlockController>().destroyed).ToList().Max(b => b.transform.position.y) : 0.5f;
		bouncePos.y = bounceBlockPos.y + maxBouceHeight;
        PSE.enabled = false;
    }



    /// <summary>
    /// Each outer pass lerps y from its current value to 10 units lower over playerSpeed seconds.
    /// That is 5 units per second at the default of 2. The pass quits as soon as the press ends,
    /// the player dies or the status leaves Playing.
    /// </summary>
    IEnumerator MovePlayer()
    {
		if (!isAlive || mapGen.gameStatus != GameStatus.Playing)
			yield break;

		while (Vector3.Distance(transform.position, new Vector3(transform.position.x, 0.4f, transform.position.z)) > 0.1f && transform.position.y > 0.4f)
		{
			if (isMoving && isAlive && mapGen.gameStatus == GameStatus.Playing)
			{
				float currentY = transform.position.y;
				float targetY = currentY - 10f;

				float t = 0f;

				while (t < playerSpeed)
				{
					if (isMoving && isAlive && mapGen.gameStatus == GameStatus.Playing)
					{
                        // t only advances while the press holds, so progress freezes rather than
                        // jumps if conditions change.
                        t += Time.deltaTime;

						// Calcolare il valore normalizzato di t tra 0 e 1
						float normalizedT = Mathf.Clamp01(t / playerSpeed);

						// Interpolare la posizione y tra current e target in base al valore normalizzato di t
						float newY = Mathf.Lerp(currentY, targetY, normalizedT);

                        // Aggiornare la posizione dell'oggetto
						transform.position = new Vector3(transform.position.x, newY, transform.position.z);

                        yield return null;
					}
					else
					{
						yield break;
					}

				}
			}
            else
            {
                yield break;
            }
        }
    }
    /// <summary>
    /// After one second the current position becomes the apex, with the floor maxBouceHeight below.
    /// Falling lerps at bounceSpeed times a factor k, where k is the distance dropped from the apex
    /// divided by half the span, clamped to 0.1–1. With a span of 5, one unit below the apex gives
    /// k = 0.4. The fall reaches full rate halfway down. Whole vectors are lerped, so x and z are
    /// also drawn toward the positions stored here.
    /// </summary>
    IEnumerator Bounce()
	{
		yield return new WaitForSeconds(1f);
		bouncePos = transform.position;
		bounceBlockPos = transform.position;
		bounceBlockPos.y = bounceBlockPos.y - maxBouceHeight;
		while (true)
		{
			if (isAlive &&!isMoving)
			{
				if (isFalling)
				{
					transform.position = Vector3.Lerp(transform.position, bounceBlockPos,
						(bounceSpeed * Mathf.Min(1,Mathf.Max(0.1f, (bouncePos.y - transform.position.y) / ((bouncePos.y - bounceBlockPos.y) / 2)))) * Time.deltaTime);
				}
				else
				{
					// Rising stops within 0.25 of the apex and switches to falling. This class
					// itself only ever sets isFalling to true.
					if (Vector3.Distance(transform.position, bouncePos) > 0.25f)
					{
						transform.position = Vector3.Lerp(transform.position, bouncePos, bounceSpeed * Time.deltaTime);
                    }
					else
					{
						isFalling = true;
					}
				}
			}
			yield return null;
		}
	}

    /// <summary>
    /// Skipped while already powered, and must be run with StartCoroutine. Dividing playerSpeed by
    /// powerSpeedIncrement shortens each 10-unit descent from 2 s to 0.8 s at the defaults. The
    /// original speed is restored after powerDuration, and both timestamps reset to now.
    /// </summary>
    public IEnumerator PowerOn()
    {
        if (cantDie)
            yield break;
        powerStarted = Time.time;
        if (PlayerPrefs.GetInt("SOUND") == 1) //if sound enabled
            this.GetComponent<AudioSource>().PlayOneShot(soundIgnite);
        PSEF.enabled = true;
        float originalSpeed = playerSpeed;
        cantDie = true;
        playerSpeed = playerSpeed / powerSpeedIncrement;
        yield return new WaitForSeconds(powerDuration);
        PSEF.enabled = false;
        playerSpeed = originalSpeed;
        cantDie = false;
        pressStarted = Time.time;
        releaseStarted = Time.time;
        UI.panelPowerOn.SetActive(false);
    }
}
