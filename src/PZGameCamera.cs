using UnityEngine;
using MisaFen;

/// <summary>
/// The camera of the puzzle board: PZGame turns it on once the board is built, and maps touches
/// and drags through it onto the board's cells.
/// </summary>
public class PZGameCamera : Singleton<PZGameCamera>
{
	// how far in front of the board the camera stands
	public float distanceToBoard = 10f;

	public Camera theCamera;

	/// <summary>
	/// Finds or makes the camera and puts it straight in front of the board.
	/// </summary>
	public void Setup()
	{
		if (theCamera == null)
		{
			theCamera = GetComponent<Camera>();
		}
		if (theCamera == null)
		{
			theCamera = gameObject.AddComponent<Camera>();
		}
		Vector3 boardPos = PZGameBoard.Instance.transform.position;
		theCamera.transform.position = new Vector3(boardPos.x, boardPos.y, boardPos.z - distanceToBoard);
	}
}
