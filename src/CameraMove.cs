/*
 * Pans this object from the Horizontal and Vertical input axes and zooms its camera by changing
 * orthographic size from the Zoom axis, both scaled by frame time.
 */
using UnityEngine;

public class CameraMove : MonoBehaviour {

	private Camera cam;
	public float ZoomSpeed = 5f;
	public float MoveSpeed = 5f;
	public bool invertZoom = true;
	// Use this for initialization
	void Start () {
		cam = GetComponent<Camera>();
	}
	
	// Update is called once per frame
	void Update () {
		float transH = Input.GetAxis("Horizontal");
		float transV = Input.GetAxis("Vertical");
		float Zoom = Input.GetAxis("Zoom")*ZoomSpeed;
		// When invertZoom is true, positive Zoom input shrinks the size, which zooms in.
		Zoom *= invertZoom ? -1 : 1;
		float ZoomAmount = cam.orthographicSize + Zoom*Time.deltaTime;
		// This keeps the size within 1 to 1000, so a result of 0.4 becomes 1.
		ZoomAmount = Mathf.Clamp(ZoomAmount, 1f, 1000f);
		cam.orthographicSize = ZoomAmount;
		Vector2 mov = new Vector2(transH, transV)*MoveSpeed;
		
		transform.position += new Vector3(mov.x,mov.y)*Time.deltaTime;
	}
}
