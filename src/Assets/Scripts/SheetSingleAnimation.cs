/*
 * Plays a sprite sheet once by moving the texture offset across a grid of frames, then stays on
 * the last frame.
 */
using UnityEngine;

public class SheetSingleAnimation : MonoBehaviour {

	public int columns = 1;
	public int rows = 1;
	public float framesPerSecond = 10f;
	public bool isEnabled;

	private float time;
	private Material mat;

	void Awake()
	{
		mat = renderer.material;
		mat.mainTextureScale = new Vector2(1f / columns, 1f / rows);
		ShowFrame(0);
	}

	void Update()
	{
		if (!isEnabled) {
			return;
		}
		time += Time.deltaTime;
		// At 10 fps on a 2×2 sheet, 0.35 s gives frame 3; the frame number is capped at columns ×
		// rows − 1.
		ShowFrame(Mathf.Min(Mathf.FloorToInt(time * framesPerSecond), columns * rows - 1));
	}

	public void ResetToBeginning()
	{
		time = 0f;
		ShowFrame(0);
	}

	void ShowFrame(int frame)
	{
		int column = frame % columns;
		int row = frame / columns;
		// Rows count from the top while texture v runs upward, so row 0 sits at an offset of 1 −
		// 1/rows.
		mat.mainTextureOffset = new Vector2((float)column / columns, 1f - (float)(row + 1) / rows);
	}
}
