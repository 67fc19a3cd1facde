/*
 * Keeps a UI element over a world object by projecting the object's position with the main camera
 * every frame and on enable, following x, y or both. With smoothing below 0.001 it snaps into
 * place; otherwise it eases there with SmoothDamp, using smoothing as the rough time to arrive.
 */
using UnityEngine;

public class GuiSceneObjectFollow : MonoBehaviour {

   public Transform objectToFollow;
    Camera cam;
    Transform tr;
    /// <summary>
    /// SmoothDamp's running velocity, carried between frames.
    /// </summary>
    Vector3 velocity;

    public bool xAxis = true;
    public bool yAxis = true;

    public float smoothing;

	// Use this for initialization
	void Start () {
        cam = Camera.main;
        tr = transform;
        
	}
	
	// Update is called once per frame
	public void Update () {
        Resolve();
        
    }

    public void OnEnable()
    {
        // Cached here too because OnEnable runs before Start.
        cam = Camera.main;
        tr = transform;
        Resolve();
    }

    void Resolve()
    {
        if (objectToFollow == null) return;

        // An unfollowed axis keeps the element's own coordinate; with both axes, the projected z
        // (distance from the camera) is copied too. With neither axis set, nothing moves.
        if(smoothing < 0.001f)
        {
            if(xAxis && yAxis)
            tr.position = cam.WorldToScreenPoint(objectToFollow.position);
            else if(xAxis)
                tr.position = new Vector3(cam.WorldToScreenPoint(objectToFollow.position).x , tr.position.y , tr.position.z);
            else if(yAxis)
                tr.position = new Vector3(tr.position.x, cam.WorldToScreenPoint(objectToFollow.position).y, tr.position.z);

            return;
        }
        if (xAxis && yAxis)
            tr.position = Vector3.SmoothDamp(tr.position, cam.WorldToScreenPoint(objectToFollow.position), ref velocity , smoothing);
        else if (xAxis)
            tr.position = Vector3.SmoothDamp(tr.position, new Vector3( cam.WorldToScreenPoint(objectToFollow.position).x, tr.position.y, tr.position.z), ref velocity, smoothing);
        else if (yAxis)
            tr.position = Vector3.SmoothDamp(tr.position, new Vector3(tr.position.x, cam.WorldToScreenPoint(objectToFollow.position).y, tr.position.z), ref velocity, smoothing);
    }

}
