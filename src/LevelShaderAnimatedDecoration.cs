/*
 * Holds inspector settings for animating a named material float; its Start, OnEnable and Update
 * methods have empty bodies.
 */
using UnityEngine;

public class LevelShaderAnimatedDecoration : MonoBehaviour
{
	public Material material;
	public string FloatToAnimate;
	public float offsetFromPlayerOnEnable;
	public float levelProgressScale;
	public float maxValue;
	public float smoothing;
	
	void Start ()
	{
	}
	
	public void OnEnable ()
	{
	}
	
	void Update ()
	{
	}
}
