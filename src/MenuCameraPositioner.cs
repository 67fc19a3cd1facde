/*
 * Moves this camera between a set of configured viewpoints picked by id, easing both its position
 * and its aim point each frame in play mode. Update reads only cameras[id], so changing id through
 * setCamera, or through DataChanged when previewCamera names a new entry, is what switches views.
 * Two inspector buttons edit the current entry: one snaps the camera to it, the other captures the
 * camera's current placement into it.
 */
using System.Collections;
using UnityEngine;
using System;
using AdvancedInspector;
using Boo.Lang;

[RequireComponent( typeof( Camera ) )]
[ExecuteInEditMode]
public class MenuCameraPositioner : Singleton<MenuCameraPositioner>,IDataChanged
{
	public int id;

	[Restrict( "preview" )]
	public string previewCamera;

	public float smoothing = 0.5f;
	private string lastPreview = string.Empty;

	public CameraTranform[] cameras;

	private Camera cam;
	private Transform camTr;

	public Vector3 vel1;
	public Vector3 vel2;

	Vector3 targetPosition;

	void Start()
	{
		// Starting at the exact aim point keeps the first frames from swinging the view in from
		// the world origin.
		targetPosition = cameras[id].lookAt.position + cameras[id].lookAtOffset;
	}

	/// <summary>
	/// Entries are named by ToString, and DataChanged compares those same strings with
	/// previewCamera.
	/// </summary>
	IList preview()
	{
		List<string> cameraNams = new List<string>();
		for( int i =0;  i < cameras.Length; i++)
		{
			cameraNams.Add( cameras[i].ToString() );
		}
		return cameraNams;
	}

	void OnEnable()
	{
		cam = GetComponent<Camera>();
		camTr = cam.transform;
	}

	public event GenericEventHandler OnDataChanged;

	void Update()
	{
		if (Application.isPlaying)
		{
			// With an anchor, localPosition is treated as an offset from the anchor and follows it
			// as it moves.
			if (cameras[id].anchor!=null)
				camTr.position = Vector3.SmoothDamp(camTr.position, cameras[id].localPosition + cameras[id].anchor.position, ref vel1, smoothing);
			else
				camTr.position = Vector3.SmoothDamp(camTr.position, cameras[id].position, ref vel1, smoothing);
			// vel1 and vel2 hold separate SmoothDamp velocities, so position and aim ease
			// independently but over the same smoothing time.
			targetPosition = Vector3.SmoothDamp(targetPosition, cameras[id].lookAt.position + cameras[id].lookAtOffset, ref vel2, smoothing);
			camTr.LookAt(targetPosition);
		}
	}

	/// <summary>
	/// id must index into cameras, because Update reads cameras[id] every frame.
	/// </summary>
	public void setCamera( int id )
	{
		this.id = id;
	}

	[Inspect]
	void viewPosition()
	{
		camTr.position = cameras[id].position;
		camTr.LookAt( cameras[id].lookAt.position + cameras[id].lookAtOffset);
	}

	[Inspect]
	void setPosition()
	{
		Vector3 rotation = Quaternion.LookRotation( cameras[id].lookAt.position - camTr.position).eulerAngles;

		// pos is the point straight ahead of the camera at the lookAt distance, so the stored
		// offset keeps the current aim; camera at origin facing +z, target (3,0,4): distance 5,
		// pos (0,0,5), offset (-3,0,1).
		Vector3 pos = transform.position + transform.rotation * ( Vector3.forward * Vector3.Distance( transform.position, cameras[id].lookAt.position ) );
		cameras[id].position = transform.position;
		cameras[id].lookAtOffset = pos - cameras[id].lookAt.position;
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawLine( transform.position, cameras[id].lookAt.position + cameras[id].lookAtOffset );
		Gizmos.color = Color.cyan;
		Gizmos.DrawLine( transform.position, transform.position + transform.rotation * ( Vector3.forward * Vector3.Distance( transform.position, cameras[id].lookAt.position ) ) );
	}

	public void DataChanged()
	{
		for( int i =0;  i < cameras.Length; i++)
		{
			cameras[i].updateLocal( i );
			Debug.Log(  "comapre " + cameras[i].ToString() + " to " + previewCamera ); 
			// lastPreview lets a selection snap the view only once, so later data changes don't
			// reset a moved camera.
			if( cameras[i].ToString().Equals( previewCamera ) && !lastPreview.Equals( previewCamera) )
			{
				lastPreview = previewCamera;
				id = i;
				viewPosition();    
			}
		}      
	}
}
