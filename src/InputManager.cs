/*
 * Turns the first touch, or the left mouse button when there is no touch, into one stream of touch
 * phases and positions. It clamps each position to a viewport rectangle and passes it to
 * processInput. processInput tracks which IGUIClickable colliders are under the pointer during a
 * press and sends them begin, end, resume and cancel calls. It then raises one of the static touch
 * events. Escape raises OnEscapePressed. Setting IgnoreTouch stops all of this processing, escape
 * included.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class InputManager : MonoBehaviour {

    // Static Actions
    public static Action<Vector2, Camera> OnTouchPositionChanged;
    /// <summary>
    /// Receives the clamped position and also the raw, unclamped mouse position.
    /// </summary>
    public static Action<Vector2, Vector2, Camera> OnStartTouch;
    public static Action<Vector2, Camera> OnEndTouch;
    public static Action OnEscapePressed;
    
    // Inspector param
    public Camera m_controllerCamera;
    /// <summary>
    /// The two borders are viewport coordinates, where 0 to 1 spans the camera's view on each axis.
    /// </summary>
    public Vector2 m_lowerMoveVPBorder;
    public Vector2 m_upperMoveVPBorder;

    // private param
    private TouchPhase m_lastTouchPhase = TouchPhase.Canceled;
	/// <summary>
	/// Holds the clickables touched during the current press, so that the ones left behind can be
	/// cancelled.
	/// </summary>
	private List<IGUIClickable> m_clickableTouched = new List<IGUIClickable>();
    private bool m_ignoreTouch = false;
    public bool IgnoreTouch { 
        get { return m_ignoreTouch; }
        // Turning input off also resets the last phase to Canceled.
        set { if (value)
                  m_lastTouchPhase = TouchPhase.Canceled; 
		        m_ignoreTouch = value; } }
	
	
	// Unity Func && Inputs

    private void Awake()
    {
        IgnoreTouch = false;
    }

    private void OnDestroy()
    {
        // These are static, so they outlive this object. Replacing them with empty delegates drops
        // the subscribers from the destroyed scene.
        OnTouchPositionChanged = (a, b) => { };
        OnStartTouch = (a, b, c) => { };
        OnEndTouch = (a, b) => { };
		OnEscapePressed = () => { };
    }

    private void Update()
    {
        if (IgnoreTouch)
            return;

        Vector2 touchPosition;
        TouchPhase phase = TouchPhase.Stationary;

        // Only the first touch is read, and any touch takes priority over the mouse.
        if (Input.touchCount > 0)
        {
            Touch fingerTouch = Input.GetTouch(0);
            touchPosition = ClampTouchPosition(fingerTouch.position);
            phase = fingerTouch.phase;
            processInput(phase, touchPosition);
        }
        else if (Input.GetMouseButton(0) || Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0) )
        {
            // Mouse state maps to phases: the press frame is Began, the release frame is Ended,
            // and holding the button is Moved. The mouse never yields Stationary.
            if (Input.GetMouseButtonDown(0))
                phase = TouchPhase.Began;
            else if (Input.GetMouseButtonUp(0))
                phase = TouchPhase.Ended;
            else
                phase = TouchPhase.Moved;

            touchPosition = ClampTouchPosition(Input.mousePosition );
            processInput(phase, touchPosition);
        }

        if (Input.GetKeyDown(KeyCode.Escape) && OnEscapePressed != null)
        {
            OnEscapePressed();
        }
    }

    private Vector2 ClampTouchPosition(Vector3 inputPos)
    {
        Vector2 pos = m_controllerCamera.ScreenToViewportPoint(inputPos);
        // Example: with borders (0.1,0.1) and (0.9,0.9), the viewport point (0.95,0.5) becomes
        // (0.9,0.5) and is then converted back to screen pixels.
        pos = Vector2.Max(m_lowerMoveVPBorder, Vector2.Min(m_upperMoveVPBorder, pos));
        return m_controllerCamera.ViewportToScreenPoint(pos);
    }

    private void processInput( TouchPhase touchPhase, Vector2 touchPosition)
    {
        m_lastTouchPhase = touchPhase;

        // First we check if we are pressing any button
        RaycastHit2D hit = Physics2D.Raycast(m_controllerCamera.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
        if (hit && hit.collider != null)
        {
            if (hit.collider.CompareTag("Clickable"))
            {
                IGUIClickable clickable = hit.collider.GetComponent(typeof(IGUIClickable)) as IGUIClickable;
                if (touchPhase == TouchPhase.Began)
                {
                    clickable.OnClickBegan();
                    m_clickableTouched.Add(clickable);
                }
                else if (touchPhase == TouchPhase.Ended || touchPhase == TouchPhase.Canceled)
                {
                    clickable.OnClickEnded();
                    if (!m_clickableTouched.Remove(clickable))
                    {
                        Debug.LogWarning("removing element not in array");
                    }
					// On release, the clickable under the pointer gets OnClickEnded. Every other
					// clickable touched during the press gets OnClickCanceled, and the list is
					// emptied.
					m_clickableTouched.ForEach( v=>{v.OnClickCanceled();});
					m_clickableTouched.Clear();
                }
                else if (touchPhase == TouchPhase.Moved && !m_clickableTouched.Contains(clickable))
                {
                    clickable.OnClickResumed();
                    m_clickableTouched.Add(clickable);
                }
            }
            else
            {
                // Moving onto a collider that is not clickable, or onto nothing, cancels every
                // tracked clickable.
                m_clickableTouched.ForEach( v=>{v.OnClickCanceled();});
                m_clickableTouched.Clear();
            }
        }
        else
        {
            m_clickableTouched.ForEach( v=>{v.OnClickCanceled();});
            m_clickableTouched.Clear();
        }

        // Began and Ended get their own events. Every other phase, including Canceled and
        // Stationary, goes to OnTouchPositionChanged.
        if (touchPhase == TouchPhase.Began && OnStartTouch != null)
            OnStartTouch(touchPosition, Input.mousePosition, m_controllerCamera);
		else if(touchPhase == TouchPhase.Ended && OnEndTouch != null)
            OnEndTouch(touchPosition, m_controllerCamera);
        else if(OnTouchPositionChanged != null)
            OnTouchPositionChanged(touchPosition, m_controllerCamera);
    }

}
