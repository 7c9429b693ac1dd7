/*
 * Combat camera control. Holding the right mouse button pans the camera, and the scroll wheel
 * zooms along the ray through a fixed screen pivot. After either move, the camera is shifted so
 * the first ship never sits right of the left screen edge, a scroll event fires and the tooltip is
 * hidden. Event 4 calls OnCombatFinished, which stops all camera movement for good.
 */
using UnityEngine;
using System.Collections.Generic;

public class CombatCameraController : MonoBehaviour 
{	
    public TooltipManager TooltipManager;
    public CombatEventManager EventManager;
    public CombatManager combatManager;

    public float maxDist;
    public float minDist;
    public float cameraZoomStepChange;

    private Vector2 PrevMousePos;
    private Camera MyCamera;
    private bool scrolling;
    private Vector2 screenCenter;
    private bool canMoveCamera;

    void OnEnable()
    {
        // Unregistered in OnDisable with the same handler and ID, so the camera is subscribed only
        // while enabled.
        EventManager.RegisterTo(OnCombatFinished, 4);
    }

    void OnDisable()
    {
        EventManager.UnregisterTo(OnCombatFinished, 4);
    }

    private void OnCombatFinished() {
        canMoveCamera = false;
    }

    // Use this for initialization
    void Start () 
    {
        canMoveCamera = true;
        PrevMousePos = Utils.CreateInvalidVector2();
        MyCamera = this.GetComponent<Camera>();
        // The zoom pivot is one third across and halfway up the screen rather than the true
        // center.
        screenCenter = new Vector2(Screen.width * 0.33f, Screen.height * 0.5f);
    }
    
	// Update is called once per frame
	void Update() 
	{
        if (!canMoveCamera) {
            return;
        }

        bool positionChanged = false;
        if(Input.GetMouseButton(1))
        {
            // On the first right-button frame only the flag is set, since PrevMousePos may not yet
            // hold a valid previous point; the flag is never reset afterward.
            if( scrolling ) // We already start the camera movement // Translate screen
            {
                Vector2 Drag = ((Vector2)ExtensionMethods.MouseToWorldPoint(MyCamera)) - PrevMousePos;
                // Subtracting the cursor's world movement keeps the grabbed world point under the
                // cursor.
                this.transform.position -= (Vector3)Drag;
                positionChanged = true;
            } 
            else // Begin scrolling
            {
                scrolling = true;
            }
        }
        else // zoom using scroll wheel in place
        {
            Vector3 worldPoint = ExtensionMethods.ScreenToWorldPointZ0(MyCamera, screenCenter);
            Ray ray = MyCamera.ScreenPointToRay(screenCenter);
            // Distance from the camera to the pivot's point on z = 0; it is clamped to the
            // minDist..maxDist range only when the wheel moves.
            float theDistance = Vector3.Distance(MyCamera.transform.position,worldPoint);
            if(Input.GetAxis("Mouse ScrollWheel") > 0) 
            {
                theDistance -= cameraZoomStepChange;
                if(theDistance < minDist) theDistance = minDist;
                positionChanged = true;
            }
            else if(Input.GetAxis("Mouse ScrollWheel") < 0) 
            {
                theDistance += cameraZoomStepChange;
                if(theDistance > maxDist) theDistance = maxDist;
                positionChanged = true;
            }
            // Runs every frame, placing the camera back along the pivot ray so the pivot world
            // point stays fixed while the distance changes.
            MyCamera.transform.position = worldPoint - ray.direction * theDistance;
        }
        
        if(positionChanged)
        {
            List<CombatEntity> Ships = combatManager.GetEntities(CombatManager.Entity.Ship);
            if(Ships.Count > 0)
            {
                Vector3 ShipPos = Ships[0].transform.position;
                Vector3 worldToScreenPoint = MyCamera.WorldToScreenPoint( ShipPos );
                // If the first ship is right of the left edge, the camera is moved back along the
                // ray through the left-edge point at the ship's height, by that point's distance,
                // so the ship lands exactly on the left edge.
                if( worldToScreenPoint.x > 0)
                {
                    Vector3 ZeroWorldPoint = ExtensionMethods.ScreenToWorldPointZ0(MyCamera, new Vector2(0, worldToScreenPoint.y));
                    Vector3 Ray = (ZeroWorldPoint - MyCamera.transform.position).normalized;
                    float Distance = Vector3.Distance(ZeroWorldPoint , MyCamera.transform.position);
                    Vector3 newCamPos = ShipPos - Ray*Distance;
                    MyCamera.transform.position = newCamPos;
                }
            }
            this.EventManager.TriggerScroll();
            this.TooltipManager.HideTooltip();
        }
		// Stored every frame, so the next drag delta is measured against the previous frame.
		PrevMousePos = MyCamera.MouseToWorldPoint();
	}
}
