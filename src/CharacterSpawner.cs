/*
 * Instantiates the prefab matching the character chosen on the selection screen at startPos, gives
 * its mug shot to the HUD, and exposes the result through player.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class CharacterSpawner : MonoBehaviour
{
    [Serializable]
    public class CharacterSpawn
    {
        public CharacterSelectionScreen.Character character;
        public Texture2D mugShot;
        public GameObject prefab;
    }

    public List<CharacterSpawn> spawns;
    public Transform startPos;
    public bool parent;

    private Transform _player;

    public Transform player
    {
        get
        {
            // Reading player before this object's Awake spawns the character early; Awake's own
            // null check then stops a second spawn. If no entry matches, _player stays null and
            // every read searches again.
            if(_player == null)
            {
                Awake();
            }
            return _player;
        }
    }

    void Awake()
    {
        if(_player == null)
        {
            foreach(var s in spawns)
            {
                if(s.character == CharacterSelectionScreen.current)
                {
                    _player = ((GameObject)Instantiate(s.prefab,startPos.position,startPos.rotation)).transform;
                    if(_player)
                    {
                        var hud = Hierarchy.GetComponentWithTag<HUD>();
                        if(hud)
                        {
                            hud.mugShot = s.mugShot;
                        }
						// With parent set, the player is made a child of startPos and moves with
						// it.
						if(parent) {
							_player.parent = startPos;
						}
                    }
                }
            }
        }
    }
}
