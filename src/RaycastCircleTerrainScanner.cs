using UnityEngine;

public class RaycastCircleTerrainScanner : CircleTerrainScanner {
   /// <summary>
   /// Runs every frame: it rebuilds the terrain heights ahead of the player and the distance to the
   /// nearest cube hit sideways, then pushes both into the animator.
   /// </summary>
   private void Update() {

        // Snaps the player's angle to the nearest multiple of angleStep so the probe columns line
        // up with the level grid; for example, an angle of 47 with a step of 10 gives 50.
        float playerAngle = Mathf.Round(mc.positionAngle / Level.Instance.angleStep) * Level.Instance.angleStep;

        RaycastHit hit;
        for(int step = 0; step < this.steps; step++) {
            // Any direction other than Left moves the angle upward, and probe k sits k+1 steps
            // ahead of the snapped angle.
            float angle = playerAngle +  (1 + step) * (mc.direction != MotionControl.Direction.Left ? Level.Instance.angleStep : - Level.Instance.angleStep);
            float x = Mathf.Cos(angle * Mathf.Deg2Rad) * Level.Instance.radius;
            // Points on the circle use the cosine for x and the sine for z, each times radius;
            // each probe starts maxheight above the player.
            Vector3 position = new Vector3(x, player.transform.position.y + this.maxheight , Mathf.Sin(angle * Mathf.Deg2Rad) * Level.Instance.radius);
            if(Physics.Raycast(position, -Vector3.up, out hit, 100.0f, Level.Instance.stayCubes)) {
                float distance = hit.distance;
                // Height is maxheight minus the rounded drop: with maxheight 3 and a hit at 1.4,
                // the stored height is 3 - 1 = 2. If the ray misses within 100 units,
                // structure[step] and its animator value keep last frame's value.
                this.structure[step] = this.maxheight - Mathf.RoundToInt(distance);
                Debug.DrawLine(position, hit.point, Color.cyan);
                this.mc.animator.SetInteger("terrain" + step, this.structure[step]);
            }

        }

        bool detectFloor = false;
        int i = 0;

        // Walks the circle one step at a time from the player's unsnapped angle, casting 0.5 above
        // the player's y.
        while(!detectFloor) {
            float angle, oppAngle;

             if(mc.direction == MotionControl.Direction.Left) {
                angle = mc.positionAngle - (i * Level.Instance.angleStep);
                oppAngle = angle - Level.Instance.angleStep;
            } else {
                angle = mc.positionAngle + (i * Level.Instance.angleStep);
                oppAngle = angle + Level.Instance.angleStep;
            }
            
            float x = Mathf.Cos(angle * Mathf.Deg2Rad) * Level.Instance.radius;
            Vector3 position = new Vector3(x, player.transform.position.y + 0.5f, Mathf.Sin(angle * Mathf.Deg2Rad) * Level.Instance.radius);

            Vector3 oppPosition = new Vector3(Mathf.Cos(oppAngle * Mathf.Deg2Rad) * Level.Instance.radius, player.transform.position.y + 0.5f, Mathf.Sin(oppAngle * Mathf.Deg2Rad) * Level.Instance.radius);
            Vector3 direction = oppPosition - position;
            // The ray runs along the chord toward the next step point and is capped at 1.1 units.
            if(Physics.Raycast(position, direction, out hit, 1.1f, Level.Instance.stayCubes)) {
                // The result mixes whole steps with the hit length: a hit 0.3 into the chord that
                // starts at step 2 gives 2.3.
                distanceLow = i + hit.distance;
                Debug.DrawLine(position, hit.point, Color.green);
                detectFloor = true;
            } else {
                Debug.DrawLine(position, oppPosition, Color.green);
            }

            // This check runs after the raycast, so once i passes circleSteps the scan ends with i
            // itself and replaces any hit distance set on that same pass.
            if(i > Level.Instance.circleSteps) {
                detectFloor = true;
                distanceLow = i;
            }

            i++;
        } 

        // The flag and counter are reset so the second scan repeats the same walk 1.5 above the
        // player.
        detectFloor = false;

        i = 0; 

        while(!detectFloor) {
            float angle, oppAngle;

            if(mc.direction == MotionControl.Direction.Left) {
                angle = mc.positionAngle - (i * Level.Instance.angleStep);
                oppAngle = angle - Level.Instance.angleStep;
            } else {
                angle = mc.positionAngle + (i * Level.Instance.angleStep);
                oppAngle = angle + Level.Instance.angleStep;
            }
            
            float x = Mathf.Cos(angle * Mathf.Deg2Rad) * Level.Instance.radius;
            Vector3 position = new Vector3(x, player.transform.position.y + 1.5f, Mathf.Sin(angle * Mathf.Deg2Rad) * Level.Instance.radius);

            Vector3 oppPosition = new Vector3(Mathf.Cos(oppAngle * Mathf.Deg2Rad) * Level.Instance.radius, player.transform.position.y + 1.5f, Mathf.Sin(oppAngle * Mathf.Deg2Rad) * Level.Instance.radius);
            Vector3 direction = oppPosition - position;
            if(Physics.Raycast(position, direction, out hit, 1.1f, Level.Instance.stayCubes)) {
                distanceHigh = i + hit.distance;
                Debug.DrawLine(position, hit.point, Color.green);
                detectFloor = true;
            } else {
                Debug.DrawLine(position, oppPosition, Color.green);
            }

            if(i > Level.Instance.circleSteps) {
                detectFloor = true;
                distanceHigh = i;
            }

            i++;
        } 

        // The closer of the two scans goes to the animator's distance parameter; when neither scan
        // hits, both end at circleSteps + 1.
        this.distance = Mathf.Min(distanceLow, distanceHigh);
        this.mc.animator.SetFloat("distance", this.distance);
    }
}
