using System.Collections;
using UnityEngine;

public class parentBlockController : MonoBehaviour
{
	public bool destroyed;

	public AudioClip breakClip;

	private playerController player;

	private void Start()
	{
		player = GameObject.FindGameObjectWithTag("Player").GetComponent<playerController>();
	}

	public void SetUnitsMaterials(Material normal, Material black, bool withBlack)
	{
		foreach (blockController unit in GetComponentsInChildren<blockController>())
		{
			unit.isBlack = withBlack && unit.isBlack;
			unit.GetComponent<Renderer>().material = unit.isBlack ? black : normal;
		}
	}

	public IEnumerator DestroyPlatform()
	{
		if (destroyed)
		{
			yield break;
		}
		destroyed = true;
		player.currentPoints++;
		player.lastPoint = Time.time;
		Core.PlaySoundProgressive(breakClip);
		foreach (blockController unit in GetComponentsInChildren<blockController>())
		{
			unit.GetComponent<Collider>().enabled = false;
			unit.DestroyDelayed();
		}
	}
}
