/*
 * Copies the player's position after each frame's updates. When this object is tagged transpHelper
 * and hits the floor, it asks the UI to show its menu panel.
 */
using UnityEngine;

public class playerFollower : MonoBehaviour
{
      public GameObject player;

      public interfaceController UI;

        private void LateUpdate()
        {
            transform.position = player.transform.position;
        }
        public void OnCollisionEnter(Collision collision)
            {
                if (collision.gameObject.tag == "floor" && gameObject.tag == "transpHelper")
                {
                    UI.ShowPanelMenu(false, true);
                }
            }
}
