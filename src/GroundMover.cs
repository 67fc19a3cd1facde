/*
 * Moves this object toward minus fakeFloorCount times blockHeight whenever a MoveTerrainUp event
 * fires, and queues a new line above the highest complete line. Each tick moves the ground and
 * that line by the same step, then aligns lines on arrival.
 */
using Beldera;
using UnityEngine;

    public class GroundMover : MonoBehaviour {

        Transform tr;
        float target;
        float step;
        int insertLine;

        void Start() {

            LevelOperations.Instance.subscribe<MoveTerrainUp>(moveGround);
        }

        void moveGround() {

            tr = transform;

            target = -Level.Instance.terrain.fakeFloorCount*Level.Instance.blockHeight;
            // Stops any earlier animation so only one repeating tick runs.
            CancelInvoke("animated");
            // Per-tick distance at 60 ticks a second, so the ground moves moveTerrainUpSpeed units
            // per second; e.g. speed 3 gives 0.05.
            step = Level.Instance.terrain.moveTerrainUpSpeed/60f;
    insertLine = PartToLineConvertor.Instance.maxCompleteLine;
            LineAdder.Instance.addLineDelayled(insertLine + Level.Instance.terrain.fakeFloorCount, 1f/Level.Instance.terrain.moveTerrainUpSpeed);
            InvokeRepeating("animated", 1f/60, 1f/60);
        }


        void animated () { 
	
	    tr.position = new Vector3 (tr.position.x,
		    Mathf.MoveTowards (tr.position.y, target, step),
		    tr.position.z);

      PartToLineConvertor.Instance.moveFinalLineDown(step, insertLine);

            if (Mathf.Approximately(tr.position.y, target))
            {
                PartToLineConvertor.Instance.alignLines();
                CancelInvoke("animated");
            }
        }

    }
