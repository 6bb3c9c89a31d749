/*
 * Wraps its object across a fixed rectangle on the X–Z plane: passing one edge moves it to the
 * opposite edge, and Y is left unchanged.
 */
using UnityEngine;

public class WorldWrap : MonoBehaviour
{
	private int _boundaryLeft = -46;
	private int _boundaryRight = 46;
	private int _boundaryUp = 35;
	private int _boundaryDown = -35;
	
	void Update()
	{
		float relocateX = transform.position.x;
		float relocateY = transform.position.y;
		float relocateZ = transform.position.z;
		
		// The test is strict, so x=-46 stays put while x=-46.5 jumps to 46. Z wraps the same way
		// between -35 and 35.
		if(relocateX < _boundaryLeft) {
			relocateX = _boundaryRight;
		}
		else if(relocateX > _boundaryRight) {
			relocateX = _boundaryLeft;
		}
		
		if(relocateZ < _boundaryDown) {
			relocateZ = _boundaryUp;
		}
		else if(relocateZ > _boundaryUp) {
			relocateZ = _boundaryDown;
		}
		
		transform.position = new Vector3(relocateX, relocateY, relocateZ);
	}

}
