/*
 * Keeps a static flag, which outlives scene reloads, recording that the player reached this
 * trigger. On later scene starts the player and camera are placed at the given end spawn. This
 * class never clears the flag.
 */
using UnityEngine;

public class SaveDesperoStatus : MonoBehaviour
{
		public static bool spawnAtEnd = false;
		public Transform player;
		public Transform cam;
		public Transform spawnPosition;
		public Transform camPos;

		// Use this for initialization
		void Start ()
		{
				if (spawnAtEnd) {
						player.position = spawnPosition.position;
						player.rotation = spawnPosition.rotation;
						cam.position = camPos.position;
						cam.rotation = camPos.rotation;
				}
		}
	
		private void OnTriggerEnter(Collider c) {
				if (c.tag != "Player")
						return;
				spawnAtEnd = true;
		}
}
