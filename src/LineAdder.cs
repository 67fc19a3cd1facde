/*
 * Builds a ring of blocks around the vertical axis at a requested height, one mirrored pair per
 * timer tick, then merges the ring into a single line object. Requests from addLineDelayled wait
 * in queue, and runInQueue starts them after each entry's pause. addLine will not overlap a
 * running build; addBlock ends a build by spawning the line, hiding the preload blocks and
 * starting the next queued request.
 */
using Beldera;
using System.Collections.Generic;
using UnityEngine;

    public class LineAdder : Singleton<LineAdder> {

        public UnityEngine.Mesh front;
        public UnityEngine.Mesh top;
        public UnityEngine.Mesh rear;

        public GameObject completeLinePrefab;
        public UnityEngine.Mesh completeLine;

        public int meshSize = 1;

        public Transform root;

        public PartToLineConvertor convertor;

        public TripleSideComponent[] preload;
        TripleSideObject[] _preloadObjects;
        /// <summary>
        /// Collects each preload component's references on first access and caches them; the array
        /// is not rebuilt if preload is later replaced.
        /// </summary>
        public TripleSideObject[] preloadObjects {
            get {
                if (_preloadObjects == null) {
                    _preloadObjects = new TripleSideObject[preload.Length];
                    for (int i = 0; i < preload.Length; i++) {
                        _preloadObjects[i] = preload[i].references;
                    }
                }
                return _preloadObjects;
            }
        }


        /// <summary>
        /// Editor action that merges rotated copies of front into completeLine; e.g. 64 circle
        /// steps and meshSize 2 give 32 copies 11.25 degrees apart.
        /// </summary>
        [AdvancedInspector.InspectAttribute]
        public void buildCompleteLine () {
            var instances = new List<CombineInstance>();

            for (int i = 0; i < Level.Instance.circleSteps; i += meshSize)
            {
                CombineInstance ci;
                ci = new CombineInstance();
                ci.mesh = this.front;

                ci.transform = Matrix4x4.TRS (Vector3.zero, Quaternion.Euler (0, 360f / Level.Instance.circleSteps * i, 0), Vector3.one);
                instances.Add (ci);


            }
            this.completeLine = new Mesh();
            this.completeLine.CombineMeshes (instances.ToArray());
        }
        /// <summary>
        /// Pending line requests in arrival order; addLine may push an entry back onto the front
        /// while a ring is still being built.
        /// </summary>
        public LinkedList<WaitingData> queue = new LinkedList<WaitingData>();
        public class WaitingData {
            public float height;
            public float pause;
            public WaitingData (float height, float pause) {
                this.height = height;
                this.pause = pause;
            }
        }
        
        List<TripleSideObject> lines = new List<TripleSideObject>();

        public int hideLinesAfter = 8;

        void Start() {
            convertor = GetComponent<PartToLineConvertor>();
        }

        /// <summary>
        /// Editor action that replaces any existing preload blocks with new ones under root, each
        /// turned by its index times 360 / circleSteps degrees.
        /// </summary>
        [AdvancedInspector.InspectAttribute]
        void buildPreload () {

            if (root == null) {
                root = new GameObject("preload root").transform;
                root.SetParent(transform);
            }

            foreach (var trip in preload)
            {
                if (trip != null)
                    DestroyImmediate(trip.transform.gameObject);
            }
            preload = new TripleSideComponent[Level.Instance.circleSteps / meshSize];
            for (int i = 0; i < Level.Instance.circleSteps / meshSize; i++)
            {
                var part = TripleSideObject.Build(
                    TransformData.Zero,
                    front,
                    rear,
                    top, "lineAdder" + i, true);
                part.transform.eulerAngles = new Vector3 (0, i * 360f / Level.Instance.circleSteps);
                var comp = part.transform.gameObject.AddComponent<TripleSideComponent>();
                comp.front = part.transform;
                comp.rear = part.rear.transform;
                comp.top = part.top.transform;
                part.transform.SetParent(root);
                preload[i] = comp;
            }
        }

        /// <summary>
        /// Shows the last spawned line and the top complete line on all three sides, queues the
        /// request, and schedules runInQueue after its pause if no timer is pending.
        /// </summary>
        public void addLineDelayled (float height, float pause) {

            if (lastLine != null)
            {
                lastLine.setVisibility(true, true, true);
            }

            if (convertor.maxCompleteLine >= 0 && convertor.lines[convertor.maxCompleteLine] != null) {
                convertor.lines[convertor.maxCompleteLine].setVisibility(true, true, true);
            }
            Debug.Log ("add line " + height + " with pause " + pause);
            queue.AddLast(new WaitingData(height, pause));
            if (!invoking) {
                Debug.Log("Start invoking");
                Invoke("runInQueue", pause);
                invoking = true;
            }
        }

        bool invoking;
        /// <summary>
        /// Timer callback that starts the head request and, while more remain, schedules itself
        /// again after the next entry's pause; invoking stays true only while such a timer is
        /// pending.
        /// </summary>
        void runInQueue () {
            if (queue.Count == 0) {
                invoking = false;
                return;
            }
            addLine (queue.First.Value);
            queue.RemoveFirst();
            if (queue.Count != 0)
            {
                Invoke("runInQueue", queue.First.Value.pause);
                invoking = true;
            }
            else {
                invoking = false;
            }
        }

        TripleSideObject lastLine;

        public void addLine (float height, float pause) {

            // While a ring is still being built, the request goes back to the front of the queue,
            // where addBlock takes it once the current ring is finished.
            if (inProgress)
            {
                queue.AddFirst(new WaitingData(height, pause));
                Debug.Log("still in progress, waiting line " + height + " with pause " + pause);
                return;
            }
            Debug.Log("rendering line " + height + " with pause " + pause);

            if (lastLine != null)
            {
                lastLine.setVisibility(true, true, true);
            }

            if (convertor.maxCompleteLine >= 0 && convertor.lines[convertor.maxCompleteLine] != null)
            {
                convertor.lines[convertor.maxCompleteLine].setVisibility(true, true, true);
            }

            inProgress = true;
            counter = 0;
            // Turns the preload ring by the negated angle CollisionResolver gives for
            // Mc.stepCorrected and lifts it to the requested height, so the blocks appear there.
            root.eulerAngles = new Vector3(0, -CollisionResolver.getPositionAngle (Level.Instance.Mc.stepCorrected),0);
            root.localPosition = new Vector3(0, height, 0);
            // Two blocks are placed per tick, one each way, so the ring takes half as many ticks as
            // there are preload blocks and finishes in about pause seconds.
            InvokeRepeating("addBlock", 0, pause / Level.Instance.circleSteps * 2 * meshSize);
        }

        public void addLine(WaitingData data) {
            addLine(data.height, data.pause);
        }

        int counter;

        bool inProgress;

        /// <summary>
        /// Repeating tick: shows block counter and its mirror preload.Length - counter, each with
        /// one random color on its front, top and rear meshes, so the ring grows both ways from
        /// block 0.
        /// </summary>
        void addBlock () {

            // The build ends once the two sides have met, e.g. with 64 preload blocks at counter
            // 33, after counter 32 has shown the middle block.
            if (counter * 2 > preload.Length)
            {
                CancelInvoke("addBlock");
                inProgress = false;

                // The merged line takes the place of the preload blocks, so they are hidden for
                // reuse in the next ring.
                for (int i = 0; i < preload.Length; i++) {
                    preloadObjects [i].SetActive (false);
                }

                spawnLine();

                if (queue.Count != 0)
                {
                    addLine(queue.First.Value);
                    queue.RemoveFirst();
                }

                return;
            }


            preloadObjects[counter].SetActive (true);
            var col = MeshUtils.GetRandomZeroOneColor();
            MeshUtils.SetVertexColor(preloadObjects[counter].front.sharedMesh, col);
            MeshUtils.SetVertexColor(preloadObjects[counter].top.sharedMesh, col);
            MeshUtils.SetVertexColor(preloadObjects[counter].rear.sharedMesh, col);

            if (counter > 0)
            {
                // Mirror slot, e.g. with 64 blocks counter 1 shows blocks 1 and 63; counter 0
                // skips this because its mirror would be index 64.
                var index = preload.Length - counter;
                preloadObjects[index].SetActive(true);
                col = MeshUtils.GetRandomZeroOneColor();
                MeshUtils.SetVertexColor(preloadObjects[index].front.sharedMesh, col);
                MeshUtils.SetVertexColor(preloadObjects[index].top.sharedMesh, col);
                MeshUtils.SetVertexColor(preloadObjects[index].rear.sharedMesh, col);
            }

            counter++;
        }

        void spawnLine () {
            // Merges the current preload blocks into one mesh and gives it to a new instance of
            // completeLinePrefab placed where the ring was built.
            var mesh = TripleSideObject.CombineMesh(preloadObjects);
            var line = Instantiate(completeLinePrefab).transform;
            var lineRef = line.GetComponent<TripleSideComponent>().references;
            if (lineRef == null) {
                Debug.LogError ("Prefab of line requires TripleSideComponent attached. Update prefab to fix LineAdder.");
                return;
            }
            lineRef.updateMesh (mesh);

            line.position = root.position;
            line.SetParent(root.parent);

            // Snaps the local height to a whole number, which is then reported as the completed
            // floor.
            line.localPosition = new Vector3(0, Mathf.Round(line.localPosition.y), 0);

            // The line's height counts the floors completed so far, e.g. the first line gives floor 1.
            LevelOperations.Instance.call(new TerrainFloorCompleted(Mathf.RoundToInt(line.localPosition.y), Level.Instance.terrain.maxFloorPhysic, false));


            // The previous line drops to setVisibility(true, false, false) while the new line is
            // shown on all three sides.
            if (lastLine != null)
            {
                lastLine.setVisibility(true, false, false);
            }
            lineRef.setVisibility(true, true, true);


            lines.Add(lineRef);
            // Keeps at most hideLinesAfter - 1 lines alive: with 8, the eighth spawned line
            // destroys the first and the ninth the second, leaving null slots in lines.
            if (lines.Count >= hideLinesAfter && lines[lines.Count - hideLinesAfter] != null) {
                Destroy (lines[lines.Count - hideLinesAfter].transform.gameObject);
                lines[lines.Count - hideLinesAfter] = null;
            }

                lastLine = lineRef;
        }
    }
