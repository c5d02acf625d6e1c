/*
 * Rebuilds the conveyor set from Mesh2D polylines: Reset destroys the previous GameObjects, then
 * creates one named GameObject with an initialized Conveyor for each edge of each mesh, all
 * sharing capRadius.
 */
using UnityEngine;

using System.Collections.Generic;

// manages a collection of polyline (2d) conveyors
public class Conveyors {
	List<GameObject> objs; // these objects have conveyor component
	public Conveyors() {
	}
	
	public virtual void DestroyAll()
	{
		// Before the first Reset there is nothing to destroy.
		if(objs == null) return;
		foreach(GameObject obj in objs)
			UnityEngine.Object.Destroy(obj);
	}
	
	public virtual void Reset(List<Mesh2D> conveyors, float capRadius)
	{
		DestroyAll();
		objs = new List<GameObject>();		
		
		for(int i=0; i<conveyors.Count; ++i)
		{
			Mesh2D conv = conveyors[i];
			for(int j=0; j<conv.GetNumEdges(); ++j)
			{
				Vector2 p1 = conv.GetEdgeStart(j);
				Vector2 p2 = conv.GetEdgeEnd(j);
	
				GameObject newObj = new GameObject("conv " + i + " edge " + j);
				objs.Add(newObj);
				var conveyor = (Conveyor)newObj.AddComponent(typeof(Conveyor));
				conveyor.Initialize(p1, p2, capRadius);
			}
		}
	}
	
	
} // Conveyors
