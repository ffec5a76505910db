/*
 * Builds a chain of box colliders that approximates the ground. It collects world-space vertices
 * from each ground tile's mesh colliders, sorts them by z, makes one box per pair of
 * cross-sections, then lengthens or removes boxes between neighbours. GenerateColliders runs these
 * steps in that order, reading the level from GameController. In the level editor, entering play
 * mode regenerates the boxes and returning to edit mode destroys them. singleton holds the most
 * recently awakened instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoxColliderCreator : MonoBehaviour
{
	public float boxThickness = 5.0f;
	public float expandValue = 1.5f;
	
		Level level;
		Transform boxColliderContainer;
		List<Vector3> positions;
		Vector3[] positionsArray;
		List<BoxCollider> colliderList;	

	public static BoxColliderCreator singleton;
	
	void Awake() {
		singleton = this;
	}
	
	void Start() {
		if (Utilities.IsLevelEditor) {
			// subscribe to level editor mode changed
			LevelEditor.singleton.LevelEditorModeChanged += HandleLevelEditorModeChanged;
		}
	}
	
	void OnDestroy() {
		if (Utilities.IsLevelEditor) {
			if (LevelEditor.singleton != null) {
				// unsubscribe to level editor mode changed
				LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged;
			}
		}
	}
	
	void HandleLevelEditorModeChanged( bool editModeEntered ) {
		if (!editModeEntered) { // play mode
			GenerateColliders();
		} 
		else { // edit mode
			DestroyExistingColliders();
		}
	}

	public void GenerateColliders() {
		level = GameController.level;
		
		GatherPositions();
		SortPositions();
		BuildBoxes();
		ExpandColliders();
	}

	void DestroyExistingColliders() {
		if( boxColliderContainer != null ) {
			Destroy( boxColliderContainer.gameObject );
		}
		positions.Clear();
		positionsArray = null;
		colliderList.Clear();
	}
	
		void GatherPositions() {
			positions = new List<Vector3>(100);
			
			foreach( GameObject tile in level.groundTiles ) {
				foreach( MeshCollider m in tile.GetComponentsInChildren<MeshCollider>() ) {
					Transform t = m.transform;
					
					// Meshes whose name contains "mud", or whose tag contains "front", contribute
					// no vertices and so get no boxes.
					if (t.name.Contains("mud"))
						continue;
					
					if (t.tag.Contains("front"))
						continue;
					
					Mesh mesh = m.sharedMesh;
					
					if( mesh == null ) continue;
					
					// Vertices are converted to world space so that tiles with different
					// transforms share one coordinate frame.
					Vector3[] verts = mesh.vertices;
					for( int i = 0; i < verts.Length; ++i ) {
						positions.Add( t.TransformPoint( verts[i] ) );
					}
				}
			}
		}

		void SortPositions() {
			TransformZCompare zComparer = new TransformZCompare();
			positionsArray = positions.ToArray();
			// BuildBoxes treats entries i and i+1 of this z-sorted array as one cross-section and
			// i+2, i+3 as the next.
			System.Array.Sort( positionsArray, zComparer );
		}

		void BuildBoxes() {
			boxColliderContainer = (new GameObject("GroundBoxColliders")).transform;
			colliderList = new List<BoxCollider>(100);
			
			for( int i = 0; i < positionsArray.Length; ++i ) {

				// Only even indices start a box, and each box reads up to i+3. With 10 positions,
				// boxes start at 0, 2, 4 and 6 (i < 8), and the last reads index 9.
				if( i % 2 == 0 && i < (positionsArray.Length - 2) ) {
					
					Vector3 center = FindCenter(i);
					float angle = FindAngle(i);
					float length = FindLength(i);
					
					GameObject g = new GameObject("bc");
					Transform t = g.transform;
					t.parent = boxColliderContainer;
					t.position = center;
					// The pitch is negated because a positive x rotation tips +z downward, while
					// FindAngle measures upward from z toward y.
					t.eulerAngles = new Vector3( angle * -1,0,0 );
					
					BoxCollider bc = g.AddComponent<BoxCollider>();
					// Width along x is fixed at 8 units; depth along z is the slope length between
					// the two cross-sections.
					bc.size = new Vector3( 8, boxThickness, length );
					colliderList.Add( bc );
					
					// Lowers the box by half its thickness along its own up axis, so its top face,
					// not its middle, lies on the surface line.
					Vector3 delta = t.TransformDirection( new Vector3( 0,boxThickness*0.5f * -1,0 ) );
					t.position += delta;
				}
	
			}
		}

		Vector3 FindCenter( int i ) {
			Vector3 center = Vector3.zero;
			for( int j = i; j < i + 4; ++j ) {
				center += positionsArray[j];
			}
			// Averages the four vertices of two consecutive cross-sections.
			center *= 0.25f;
			
			return center;
		}

		float FindAngle( int i ) {
			// Angle from z toward y; for example, a rise of 1 over 1 unit of z gives 45 degrees.
			Vector3 delta = positionsArray[i+2] - positionsArray[i]; 
			float angle = Mathf.Atan2( delta.y, delta.z ) * Mathf.Rad2Deg;

			return angle;
		}

		float FindLength( int i ) {
			Vector3 delta = positionsArray[i] - positionsArray[i+2];
			// x is left out, so length is measured in the y–z plane only; dz 3 and dy 4 give 5.
			float lengthSqr = delta.z*delta.z + delta.y*delta.y;
			float length = Mathf.Sqrt( lengthSqr );
			
			return length;
		}

		void ExpandColliders() {
			for( int i = 0; i < colliderList.Count - 1; ++i ) {
				BoxCollider bc = colliderList[i];
				// Boxes shorter than 0.03 are removed, and the index steps back to check the box
				// that shifted into this slot. The bound Count - 1 leaves the last box unchecked.
				if( bc.size.z < 0.03f ) {
					colliderList.Remove( bc );
					Destroy( bc.gameObject );
					--i;
				}
			}
			
			for( int i = 0; i < colliderList.Count - 1; ++i ) {
				BoxCollider cx = colliderList[i];
				Transform tx = cx.transform;
				float x = tx.rotation.eulerAngles.x;
				
				BoxCollider cy = colliderList[i+1];
				float y = cy.transform.rotation.eulerAngles.x;
				
				// DeltaAngle returns the signed shortest difference, from -180 to 180, between
				// Euler pitches read as 0 to 360. For example, 350 and 10 give 20.
				float diff = Mathf.DeltaAngle( x, y );
				
				// slightly downward
				if( diff <= 0 && diff > -90 ) {
					Vector3 size = cx.size;
					size.z += expandValue;
					cx.size = size;
					
					// Moving the centre forward by half the added length keeps the back face
					// fixed, so the box grows only toward the next box. With expandValue 1.5, the
					// centre moves 0.75.
					float delta = expandValue * 0.5f;
					Vector3 worldDelta = tx.TransformDirection( new Vector3(0,0,delta) );
					tx.position += worldDelta;
				}
				
				// extreme downhills - two vertices in the mesh are basically on top of each other
				else if( diff >= 90 ) {
					// Both boxes are removed, and stepping the index back makes the loop resume at
					// the box that now occupies slot i.
					colliderList.Remove( cx );
					colliderList.Remove( cy );
					Destroy( cx.gameObject );
					Destroy( cy.gameObject );
					--i;
				}
			}
		}
}
