/*
 * Handles a block being hit by the player's helper colliders. A moving player whose small helper
 * hits a black block dies, unless cantDie is set, and the retry menu opens. A moving player whose
 * other helper hits a non-black block, or any block while cantDie is set, starts the parent
 * platform's destruction. A player who isn't moving bounces, leaving a skin-colored splash. Start
 * looks up the player and UI by tag, so both tagged objects must exist.
 */
using UnityEngine;

public class blockController : MonoBehaviour
{
	public bool isBlack;

	public GameObject splash;

	private playerController player;

	private interfaceController UI;

	private void Start()
	{
		player = GameObject.FindGameObjectWithTag("Player").GetComponent<playerController>();
		UI = GameObject.FindGameObjectWithTag("interfaceController").GetComponent<interfaceController>();
	}

	private void OnCollisionEnter(Collision collision)
	{
		if (collision.gameObject.tag == "transHelperSmall" || collision.gameObject.tag == "transpHelper")
		{
			if (player && player.isMoving)
			{
				if (isBlack && !player.cantDie && collision.gameObject.tag == "transHelperSmall")
				{
					// Snaps the player to sit on the contact point before the death is recorded.
					player.transform.position = new Vector3(player.transform.position.x, collision.contacts[0].point.y + player.transform.localScale.y, player.transform.position.z);
					player.isAlive = false;
					player.isMoving = false;
					player.bounceBlockPos = new Vector3(player.gameObject.transform.position.x, transform.position.y, player.gameObject.transform.position.z);
					player.bouncePos = new Vector3(player.gameObject.transform.position.x, player.gameObject.transform.position.y + player.maxBouceHeight, player.gameObject.transform.position.z);
					player.isFalling = false;
					UI.ShowPanelMenu(showRetry: true, showCompleted: false);
				}
				else if ((!isBlack || player.cantDie) && transform.parent != null && collision.gameObject.tag == "transpHelper")
				{
					StartCoroutine(transform.parent.GetComponent<parentBlockController>().DestroyPlatform());
				}
			}
			else
			{
				// The splash template is tinted before cloning so the new instance inherits the
				// current skin color.
				splash.GetComponent<SpriteRenderer>().color = Core.GetSkinColor(PlayerPrefs.GetInt("SKIN"));
				Vector3 position = collision.contacts[0].point;
				position.y += 0.01f;
				GameObject splashObject = Object.Instantiate(splash, position, splash.transform.rotation);
				if (PlayerPrefs.GetInt("SOUND") != 1)
				{
					splashObject.GetComponent<AudioSource>().mute = true;
				}
				// Parented to the platform so the splash moves with it.
				splashObject.transform.parent = transform.parent;
				// Sets the next bounce: the block's height as the base, and maxBouceHeight above
				// the player as the peak.
				player.bounceBlockPos = new Vector3(player.gameObject.transform.position.x, transform.position.y, player.gameObject.transform.position.z);
				player.bouncePos = new Vector3(player.gameObject.transform.position.x, player.gameObject.transform.position.y + player.maxBouceHeight, player.gameObject.transform.position.z);
				player.isFalling = false;
				Object.Instantiate(player.splashEffect, collision.contacts[0].point, player.splashEffect.transform.rotation);
			}
		}
	}

	public void DestroyDelayed()
	{
		Object.Destroy(gameObject, 1.5f);
	}
}
