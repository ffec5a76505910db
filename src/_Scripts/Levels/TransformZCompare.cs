/*
 * Orders Vector3 values by z alone, ascending; x and y are ignored, so points with equal z compare
 * as equal.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TransformZCompare : Comparer<Vector3>
{
	public override int Compare( Vector3 x, Vector3 y ) {
		return( x.z.CompareTo(y.z) );		
	}
}
