/*
 * Moves an object toward a random local point at a fixed speed, and picks a new point after a
 * random delay.
 */
using System;
using UnityEngine;

namespace Beldera
{
	public class RandomLocalMove : MonoBehaviour
	{
        public Vector3 minMovement;
        public Vector3 maxMovement;

		public float minTimeToChange;
		public float maxTimeToChange;

        public float speed;

        private Vector3 targetLocalPostiion;
        private Transform tr;
		public RandomLocalMove ()
		{
		}

        public void OnEnable() {
            tr = transform;
            // This starts a chain in which SetTarget reschedules itself.
            SetTarget();	
        }

        public void SetTarget() {
            targetLocalPostiion = new Vector3(UnityEngine.Random.Range(minMovement.x, maxMovement.x),
                                                UnityEngine.Random.Range(minMovement.y, maxMovement.y),
                                                UnityEngine.Random.Range(minMovement.z, maxMovement.z));
            
            // Clears any pending SetTarget call, so calling it again or re-enabling the object
            // keeps a single timer chain.
            CancelInvoke();
            Invoke("SetTarget", UnityEngine.Random.Range(minTimeToChange,maxTimeToChange) );
        }

        public void Update()
        {
            // The step is speed units per second, and MoveTowards stops at the target without
            // passing it.
            tr.localPosition =  Vector3.MoveTowards( tr.localPosition , targetLocalPostiion, speed * Time.deltaTime );	

			
        }


	}




}
