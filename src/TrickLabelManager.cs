/*
 * Instance manager for TrickLabel components, with no members of its own.
 */
using UnityEngine;

public class TrickLabelManager : InstanceManager<TrickLabel>
{
	
}
