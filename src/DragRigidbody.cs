/*
 * Lets the player grab rigidbodies under the mouse cursor and move them each physics step. While
 * nothing is held, Update raycasts from the cursor and updates the crosshair. On a PickUp press it
 * records the grab and starts BeginGrabbing and LookAtGrabbedObject alongside one mode coroutine,
 * chosen by hinge joint and mass: jointed drag, lift, drag or hold. Each mode loops while PickUp
 * is held, writes the button state back into isGrabbing, which also ends the helper coroutines,
 * and finishes with ResetGrabbedObject.
 */
using UnityEngine;
using System.Collections;

public class DragRigidbody : MonoBehaviour {
	// Don't touch
	// ----------------
	[System.NonSerialized] public Rigidbody grabbedObject;
	/// <summary>
	/// Stored as a world-space offset from the hit point to the object's transform origin and not
	/// rotated with the object; GrabbedPointWorld subtracts it from the rigidbody position when
	/// grabAtPickupPoint is set.
	/// </summary>
	[System.NonSerialized] public Vector3 grabbedPointLocal;
	[System.NonSerialized] public bool isAtMaxLeft;
	[System.NonSerialized] public bool isAtMaxRight;
	[System.NonSerialized] public bool isAtMaxDistance;
	[System.NonSerialized] public bool isAtMinDistance;
	[System.NonSerialized] public bool isAtMaxDown;
	[System.NonSerialized] public bool isAtMaxUp;
	[System.NonSerialized] public bool isGrabbing;
	[System.NonSerialized] public bool isRotating;
	[System.NonSerialized] public bool isLifting;
	[System.NonSerialized] public bool isDragging;
	[System.NonSerialized] public bool isDraggingJointed;

	// Fields
	// ----------------

	public SoundPrefab liftSound, dragSound, holdSound;
	public LayerMask grabMask;
	private Crosshair icon;
	/// <summary>
	/// Update picks the mode by mass: up to maxLiftMass lifts, up to maxDragMass drags, and heavier
	/// objects are held and pull the player instead; a hinge joint overrides both.
	/// </summary>
	public float maxLiftMass = 10;
	public float maxDragMass = 25;
	/// <summary>
	/// LiftObject multiplies the offset by its length raised to this power, so the force magnitude
	/// grows as length^1.1, slightly faster than linear.
	/// </summary>
	public float liftPowerExponent = 0.1f;
	public float liftPower = 500;
	public float dragJointedPower = 8;
	public float dragPullPower = 1500;
	public float dragPushPower = 1500;
	/// <summary>
	/// Share of drag force along player up; the remaining 1 - dragUpProportion goes along player
	/// forward.
	/// </summary>
	public float dragUpProportion = 0.6f;

	// To focus on Point of Grabbing

	public float focusOnGrabTime = 0.75f;
	/// <summary>
	/// Advanced by LookAtGrabbedObject; focusOnGrabTimer/focusOnGrabTime is the blend factor in
	/// GrabbedFocusPoint.
	/// </summary>
	private float focusOnGrabTimer;

	// Beginning lift
	// Approximately the amount of speed needed to trigger begin
	public float beginLiftSensitivity = 3f;
	/// <summary>
	/// Sum of mouse movement magnitudes since the grab, compared against beginLiftSensitivity by
	/// BeginGrabbing.
	/// </summary>
	private float beginLiftCounter;
	/// <summary>
	/// False while BeginGrabbing waits; during that time LiftObject applies no pull and
	/// GrabbedFocusPoint keeps blending.
	/// </summary>
	[HideInInspector] public bool hasBegunLifting = true;

	// Throwing
	public float throwPower = 1.5f;

	// Looking at grabbed objects
	public float lookAtGrabbedObjectVel = 0.5f;
	public float maxLookOffsetDown = 30;
	public float maxLookOffsetUp = 30;
	public float maxLookOffsetSide = 20;
	public float lookResetPrecision = 2;

	private Vector3 focusPriorToGrabbing;
	
	// Distance holding
	public bool holdAtPickupDistance = true;
	/// <summary>
	/// When set, FindTargetPoint moves the target to MaxDistance while walking forward and to
	/// MinDistance while walking backward.
	/// </summary>
	public bool holdAtDynamicDistance = false;
	public float holdDistance = 1.1f;
	/// <summary>
	/// These three offsets are added to the base hold distance (pickupDistance or holdDistance) by
	/// PullTowardsDistance, MaxDistance and MinDistance; with holdDistance 1.1 the defaults give
	/// 1.4, 1.3 and 1.0.
	/// </summary>
	public float pullTowardsAddedDistance = 0.3f;
	public float maxAddedDistance = 0.2f;
	public float minAddedDistance = -0.1f;
	/// <summary>
	/// CheckMaxAngles sets a side flag once the grab point is more than this many degrees from
	/// player forward.
	/// </summary>
	public float stopAngleDiff = 50f;
	public float returnAngleDiff = 55f;
	public float maxAngleReturnSpeed = 1f;
	
	/// <summary>
	/// Set in Update from the grab point's distance at the moment of grabbing.
	/// </summary>
	private float pickupDistance;
	
	// Auto-rotation
	public bool useRotationDummy = true;
	public float autoRotateSpeed = 1;
	public float autoRotateDelay = 0.7f;
	/// <summary>
	/// Child of the player named GrabbedObjectDummy; it holds the object's rotation so LiftObject
	/// can reapply it each step.
	/// </summary>
	private Transform grabbedObjectDummy;
	private Quaternion lastRotation;
	private Vector3 diffRotation;
	private float autoRotateTimer;
	
	// Manual spinning
	public bool rotateAroundCenter = true;
	public float mouseRotateSpeed = 10;
	public float keyRotateSpeed = 100;
	private Vector2 mouseRotation;
	private Rotation rotation;
	private float rotatedSoFar;
	
	// Misc.
	public bool grabAtPickupPoint;
	private float carryingPower;
	private Transform player;
	private Collider selectedCollider;
	private CollisionCounter grabbedObjectCounter;
	[System.NonSerialized] public bool grabbedCloth;
	/// <summary>
	/// One cached instance is shared by every coroutine, so each loop advances once per physics
	/// step.
	/// </summary>
	private WaitForFixedUpdate wait = new WaitForFixedUpdate();

	private enum Rotation { none, xPlus, xMinus, yPlus, yMinus, zPlus, zMinus };
	
	/// <summary>
	/// Until hasBegunLifting, blends from the cursor ray direction toward the grab direction;
	/// Vector3.Lerp clamps the factor, so once the timer reaches focusOnGrabTime the result equals
	/// GrabbedDirection.
	/// </summary>
	public Vector3 GrabbedFocusPoint { 
		get {
			return (hasBegunLifting) ? GrabbedDirection : Vector3.Lerp(Camera.main.ScreenPointToRay(InputHandler.MousePosition).direction , Helper.COMPONENTS_DragRigidbody.GrabbedPointWorld - transform.position, focusOnGrabTimer/focusOnGrabTime);
		}
	}
	
	public Vector3 GrabbedDirection {get { return Helper.COMPONENTS_DragRigidbody.GrabbedPointWorld - transform.position; }}
	public float PullTowardsDistance {get { return pullTowardsAddedDistance + ((holdAtPickupDistance) ? pickupDistance : holdDistance); }}
	public float MaxDistance {get { return maxAddedDistance + ((holdAtPickupDistance) ? pickupDistance : holdDistance); }}
	public float MinDistance {get { return minAddedDistance + ((holdAtPickupDistance) ? pickupDistance : holdDistance); }}
	/// <summary>
	/// Center of mass unless grabAtPickupPoint is set; dereferences grabbedObject, so it only works
	/// during a grab.
	/// </summary>
	public Vector3 GrabbedPointWorld {get { return (grabAtPickupPoint) ? grabbedObject.position - grabbedPointLocal : grabbedObject.worldCenterOfMass; }}

	/// <summary>
	/// Registers this instance before any Start runs, so code reading
	/// Helper.COMPONENTS_DragRigidbody, including this class's own properties, finds it.
	/// </summary>
	void Awake () {
		Helper.COMPONENTS_DragRigidbody = this;
	}
	
	void Start () {
		player = Helper.OBJECTS_Player.transform;
		icon = Helper.OBJECTS_Aim.GetComponentInChildren<Crosshair>();
		grabbedObjectDummy = Helper.OBJECTS_Player.transform.FindChild("GrabbedObjectDummy");
	}
	
	void Update () {
		// While holding, the mode coroutine owns the object, so no new raycast or grab happens.
		if(isGrabbing) return;
		RaycastHit hit;

		// Raycast
		if(!Physics.Raycast (Camera.main.ScreenPointToRay(InputHandler.MousePosition), out hit, holdDistance, grabMask)) {
			// Nothing hit, don't try to grab
			icon.Aiming();
			return;
		}
		// Cloth on a rigidbody skips the kinematic check below.
		if(hit.collider.gameObject.GetComponent<InteractiveCloth>() && hit.rigidbody) {
			// Cloth with a rigidbody is grabbable even if that rigidbody is kinematic; the flag is
			// set on aim, before PickUp is checked, and cleared only by ResetGrabbedObject.
			grabbedCloth = true;
		} else {
			// Nothing found with rigidbody
			if(! hit.rigidbody || hit.rigidbody.isKinematic) {
				icon.Aiming();
				return;
			}
		}

		// Within grab range and found rigidbody and input
		if(!Input.GetButtonDown("PickUp")) {
			// Within grab range and found rigidbody, but not pressing pickup, so cycle
			icon.Grabbable();
			return;
		}

		// Change state
		icon.Grabbing();

		selectedCollider = hit.collider;
		// Lets a component on the hit object or any parent react to the grab; the mode coroutines
		// send CeaseInteract the same way on release.
		selectedCollider.SendMessageUpwards("Interact", SendMessageOptions.DontRequireReceiver);
		grabbedPointLocal = hit.transform.position - hit.point;
		grabbedObject = hit.rigidbody;
		lastRotation = grabbedObject.rotation;
		diffRotation = grabbedObject.transform.forward + transform.forward;
		// Lives for the duration of the grab and is destroyed in ResetGrabbedObject.
		grabbedObjectCounter = grabbedObject.gameObject.AddComponent(typeof(CollisionCounter)) as CollisionCounter;
		isGrabbing = true;

		// Nearest Item on the object or its parents; if it is marked archive, it is added to the
		// Archive on Helper.OBJECTS_Johnny.
		Item itemGrabbed = DetermineGrabbedItem();
		if(itemGrabbed != null && itemGrabbed.archive) {
			Helper.OBJECTS_Johnny.GetComponent<Archive>().AddToArchive(itemGrabbed);
		}
		// Both helper coroutines run to their first yield right here, then keep running next to
		// the mode coroutine until isGrabbing turns false.
		StartCoroutine(BeginGrabbing());
		StartCoroutine(LookAtGrabbedObject());
		// Set, along with the dummy's pose, before the mode coroutine starts, because that
		// coroutine runs to its first yield immediately and its distance checks read
		// pickupDistance.
		pickupDistance = (GrabbedPointWorld - transform.position).magnitude;
		grabbedObjectDummy.position = grabbedObject.position;
		grabbedObjectDummy.rotation = grabbedObject.rotation;

		// A hinge joint wins regardless of mass; otherwise a mass of 18 with the defaults is over
		// 10 and at most 25, so DragObject runs.
		if(grabbedObject.hingeJoint != null) {
			StartCoroutine (DragJointed());
		} else if(grabbedObject.mass <= maxLiftMass) {
			StartCoroutine (LiftObject());
		} else if(grabbedObject.mass <= maxDragMass) {
			StartCoroutine (DragObject());
		} else {
			StartCoroutine (HoldObject());
		}
	}

	private IEnumerator BeginGrabbing() {
		hasBegunLifting = false;
		beginLiftCounter = 0f;
		// This step's mouse movement is added before the comparison; the wait ends when the total
		// reaches beginLiftSensitivity, the walker moves, or the grab ends. For example, moves of
		// 1.2 and then 2.0 reach 3 on the second step.
		while((beginLiftCounter += InputHandler.DeltaMousePosition.magnitude) < beginLiftSensitivity && !Helper.COMPONENTS_Walker.IsMoving && isGrabbing) {
			yield return wait;
		}
		hasBegunLifting = true;
	}

	private IEnumerator LookAtGrabbedObject() {
		focusOnGrabTimer = 0f;
		focusPriorToGrabbing = InputHandler.MousePosition;
		// Over focusOnGrabTime seconds of physics steps, slides the cursor from its pre-grab
		// position to the grab point's screen position; releasing early stops the slide.
		while(focusOnGrabTimer < focusOnGrabTime && isGrabbing) {
			focusOnGrabTimer += Time.fixedDeltaTime;
			InputHandler.SetMousePosition(Vector3.Lerp(focusPriorToGrabbing, Camera.main.WorldToScreenPoint(Helper.COMPONENTS_DragRigidbody.GrabbedPointWorld), focusOnGrabTimer/focusOnGrabTime));
			yield return wait;
		}
	}

	private Item DetermineGrabbedItem() {
		// Walks from the grabbed object up through its parents and returns the first Item found,
		// or null once it passes the root.
		for(Transform t = grabbedObject.transform; t != null; t = t.parent) {
			if(t.GetComponent<Item>() != null) {
				return t.GetComponent<Item>();
			}
		}
		return null;
	}
	private IEnumerator DragJointed() {
		// Jointed objects get a small force from raw mouse movement instead of a pull toward a
		// target point.
		carryingPower = dragJointedPower;
		isDraggingJointed = true;
		// Walker input stays locked for the whole drag and is unlocked after the loop.
		Helper.COMPONENTS_Walker.LockControl = true;

		grabbedObject.useGravity = false;
		// The assignment writes the button state back, so releasing PickUp ends this loop and the
		// helper coroutines; the first test stops the loop if isGrabbing was cleared elsewhere.
		while(isGrabbing && (isGrabbing = Input.GetButton("PickUp"))) {
			// Velocities are zeroed each step, so the object moves only by this step's force and
			// builds up no speed.
			grabbedObject.velocity = Vector3.zero;
			grabbedObject.angularVelocity = Vector3.zero;

			Vector3 direction = grabbedObject.hingeJoint.axis;
			// Vertical mouse movement drives both y and z, so moving the mouse up pushes the
			// object up and forward in player space.
			Vector3 mouse = new Vector3(InputHandler.DeltaMousePosition.x, InputHandler.DeltaMousePosition.y, InputHandler.DeltaMousePosition.y);
			grabbedObjectDummy.rotation = Quaternion.FromToRotation(-transform.forward, direction);
			Vector3 mouseRelative = Helper.OBJECTS_Player.transform.TransformDirection(mouse);
			Vector3 force = mouseRelative * carryingPower;
			grabbedObject.AddForce(force);
			// Points the player's velocity straight back along this transform's forward while
			// keeping its speed.
			Helper.OBJECTS_Player.rigidbody.velocity = -transform.forward * Helper.OBJECTS_Player.rigidbody.velocity.magnitude;
			yield return wait;
		}

		isDraggingJointed = false;
		Helper.COMPONENTS_Walker.LockControl = false;
		grabbedObject.useGravity = true;

		selectedCollider.SendMessageUpwards("CeaseInteract", SendMessageOptions.DontRequireReceiver);
		ResetGrabbedObject();
	}

	private IEnumerator LiftObject() {
		// Settings
		isLifting = true;
		grabbedObject.useGravity = false;
		carryingPower = liftPower;
		// Player and object ignore collisions with each other while lifting; this is undone after
		// the loop.
		Helper.IgnoreCollisions(grabbedObject.gameObject, player.gameObject, true);
		SFXMaster.CreateFromPrefab(liftSound, GrabbedPointWorld, grabbedObject.FindColliderMaterial(), 1f);

		// Loop
		while (isGrabbing && (isGrabbing = Input.GetButton("PickUp"))) {

			// Prep
			grabbedObject.velocity = Vector3.zero;
			grabbedObject.angularVelocity = Vector3.zero;
			
			// The left side is read before the assignment, so this is true only on the step where
			// Rotate is pressed or released; mouse and walker stay locked while rotating.
			if(isRotating != (isRotating = Input.GetButton("Rotate"))) {
				// isRotating has changed, dude!
				InputHandler.LockMouse(isRotating);
				Helper.COMPONENTS_Walker.LockControl = isRotating;
			}

			if(!useRotationDummy) {
				// Per-axis signed angle change of this transform since the last step, later
				// applied to the object; negated when the object's up is more than 90 degrees from
				// this transform's up.
				diffRotation.x = Mathf.DeltaAngle(lastRotation.eulerAngles.x, transform.rotation.eulerAngles.x);
				diffRotation.y = Mathf.DeltaAngle(lastRotation.eulerAngles.y, transform.rotation.eulerAngles.y);
				diffRotation.z = Mathf.DeltaAngle(lastRotation.eulerAngles.z, transform.rotation.eulerAngles.z);
				if(Vector3.Angle(grabbedObject.transform.up, transform.up) > 90) {
					diffRotation = -diffRotation;
				}
				lastRotation = transform.rotation;
			}

			if(isRotating) {
				// Figure out the rotation magnitude of mouse and keys
				mouseRotation = InputHandler.DeltaActualMousePosition * mouseRotateSpeed * Time.fixedDeltaTime;
				
				if(rotateAroundCenter) {
					// Vertical mouse movement tilts the object about the camera's right axis and
					// horizontal movement turns it about the camera's up, pivoting on the center
					// of mass or the grab point.
					grabbedObject.transform.RotateAround(grabbedObject.worldCenterOfMass, Camera.main.transform.right, mouseRotation.y);
					grabbedObject.transform.RotateAround(grabbedObject.worldCenterOfMass, Camera.main.transform.up, -mouseRotation.x);
				} else {
					grabbedObject.transform.RotateAround(GrabbedPointWorld, Camera.main.transform.right, mouseRotation.y);
					grabbedObject.transform.RotateAround(GrabbedPointWorld, Camera.main.transform.up, -mouseRotation.x);
				}
				// Keeps the dummy in sync so the new orientation is kept after Rotate is released.
				grabbedObjectDummy.rotation = grabbedObject.rotation;
			}
			else {
				// No pull is applied until BeginGrabbing sees enough mouse movement. Once it has,
				// distance + targetPoint is the vector from the grab point to the target in front
				// of the camera, scaled by its length^liftPowerExponent and by carryingPower. An
				// offset of 0.5 gives 0.5^0.1 ≈ 0.933, so about 233 units of acceleration toward
				// the target.
				if(hasBegunLifting){
					// Figure out target location of held object
					Vector3 targetPoint = FindTargetPoint();
					
					// Pull objects toward prescribed point
					Vector3 distance = transform.position - GrabbedPointWorld;
					// Apply force
					grabbedObject.AddForce((distance + targetPoint) * Mathf.Pow((distance + targetPoint).magnitude, liftPowerExponent) * carryingPower, ForceMode.Acceleration);
					
					// Apply rotation
					if(useRotationDummy) {
						// With previous rotation state
						grabbedObject.rotation = grabbedObjectDummy.rotation;
					} else {
						// With mouse
						grabbedObject.transform.Rotate(diffRotation);
					}
					// Only updates the distance flags; lifting applies no extra force from them.
					CheckDistances(distance);
				}
			}
			
			yield return wait;
		}

		isLifting = false;
		Helper.COMPONENTS_Walker.LockControl = false;
		grabbedObject.useGravity = true;
		Helper.IgnoreCollisions(grabbedObject.gameObject, player.gameObject, false);
		// Because velocity is zeroed each step, the velocity here comes only from the last step's
		// pull; throwPower scales it on release.
		grabbedObject.velocity = grabbedObject.velocity * throwPower;
		// Cease object interaction
		selectedCollider.SendMessageUpwards("CeaseInteract", SendMessageOptions.DontRequireReceiver);
		ResetGrabbedObject();
	}

	private IEnumerator DragObject() {
		isDragging = true;
		// Rotation is frozen and the mouse locked for the whole drag; both are released after the
		// loop, the mouse in ResetGrabbedObject.
		grabbedObject.rigidbody.freezeRotation = true;
		InputHandler.LockMouse(true);
		
		SFXMaster.CreateFromPrefab(dragSound, GrabbedPointWorld, grabbedObject.FindColliderMaterial(), 1f);
		while (isGrabbing && (isGrabbing = Input.GetButton("PickUp"))) {
			Vector3 distance = transform.position - GrabbedPointWorld;

			// The flags come from the previous step's CheckDistances and are false on the first
			// step. If the object is too close while the player walks forward, it is pushed up and
			// away, with the defaults 0.6 up and 0.4 forward of 1500.
			if(isAtMinDistance && Helper.COMPONENTS_Walker.WantsToGoForward) {
				grabbedObject.AddForce((player.up*dragUpProportion + player.forward*(1f-dragUpProportion)) * dragPushPower, ForceMode.Force);
			}
			// If it is too far while the player walks backward, it is lifted and pulled toward the
			// player instead.
			if(isAtMaxDistance && Helper.COMPONENTS_Walker.WantsToGoBackward) {
				grabbedObject.AddForce((player.up*dragUpProportion - player.forward*(1f-dragUpProportion)) * dragPullPower, ForceMode.Force);
			}
			
			CheckDistances(distance);
			CheckMaxAngles();
			yield return wait;
		}
		
		isDragging = false;
		grabbedObject.rigidbody.freezeRotation = false;
		selectedCollider.SendMessageUpwards("CeaseInteract", SendMessageOptions.DontRequireReceiver);
		ResetGrabbedObject();
	}

	private IEnumerator HoldObject() {
		// A held object is not moved itself; carryingPower scales the acceleration that
		// PullPlayerTowards puts on the player.
		carryingPower = liftPower;
		SFXMaster.CreateFromPrefab(holdSound, GrabbedPointWorld, grabbedObject.FindColliderMaterial(), 1f);
		
		while (isGrabbing && (isGrabbing = Input.GetButton("PickUp"))) {
			Vector3 distance = transform.position - GrabbedPointWorld;
			CheckDistances(distance);
			PullPlayerTowards(distance);
			CheckMaxAngles();
			yield return wait;
		}
		
		selectedCollider.SendMessageUpwards("CeaseInteract", SendMessageOptions.DontRequireReceiver);
		ResetGrabbedObject();
	}

	private Vector3 FindTargetPoint() {
		Vector3 targetPoint = Camera.main.ScreenPointToRay(InputHandler.MousePosition).direction;
		
		// The ray direction is unit length, so 0.7 marks about 44 degrees above or below the
		// horizontal.
		isAtMaxUp = (targetPoint.y >= 0.7f);
		isAtMaxDown = (targetPoint.y <= -0.7f);
		
		if(holdAtDynamicDistance) {
			// With pickupDistance 0.8 and the defaults, the target is 1.0 away when walking
			// forward, 0.7 when walking backward, and 0.8 otherwise.
			return targetPoint * ((Helper.COMPONENTS_Walker.WantsToGoForward)? MaxDistance : (Helper.COMPONENTS_Walker.WantsToGoBackward)? MinDistance : (holdAtPickupDistance)? pickupDistance : holdDistance);
		} else {
			return targetPoint * ((holdAtPickupDistance)? pickupDistance : holdDistance);
		}
	}

	private void CheckDistances(Vector3 distance) {
		// Both flags false means the grab point lies between MinDistance and MaxDistance from this
		// transform.
		isAtMaxDistance = (distance.magnitude > MaxDistance);
		isAtMinDistance = (distance.magnitude < MinDistance);
	}

	private void PullPlayerTowards(Vector3 distance) {
		// -distance points from this transform to the grab point, so the player is pulled toward
		// the object once it is more than PullTowardsDistance away.
		if(distance.magnitude > PullTowardsDistance) {
			// Apply opposite force to player to drag it along.
			player.rigidbody.AddForceAtPosition(-distance * carryingPower, GrabbedPointWorld, ForceMode.Acceleration);
		}
	}

	private void CheckMaxAngles() {
		float heldObjectAngle = Vector3.Angle(player.forward, GrabbedPointWorld-player.position);
		// Only the flag for the current side is set here; both are cleared once the angle is back
		// at stopAngleDiff or less.
		if(heldObjectAngle > stopAngleDiff) {
			if(Helper.VectorAngleLeftOf(player.forward, (GrabbedPointWorld - player.position).normalized, player.up)) {
				isAtMaxLeft = true;
			} else {
				isAtMaxRight = true;
			}
		} else {
			isAtMaxLeft = isAtMaxRight = false;
		}
	}
	
	private void ResetGrabbedObject() {
		// Must run before grabbedObject is cleared, because GrabbedPointWorld reads it; leaves the
		// cursor on the released grab point.
		InputHandler.SetMousePosition(Camera.main.WorldToScreenPoint(GrabbedPointWorld));
		// Fix field again, then release control.
		Destroy(grabbedObjectCounter);
		grabbedObjectCounter = null;
		grabbedObject = null;
		// isLifting, isDragging and isDraggingJointed are cleared by their own coroutines, not
		// here.
		isGrabbing = isRotating = grabbedCloth = false;
		InputHandler.LockMouse(false);
		isAtMaxLeft = isAtMaxRight = isAtMaxDistance = isAtMinDistance = false;
	}

	private IEnumerator ResetLook() {
		float counter = 0;
		bool isResettingX = true, isResettingZ = true;
		// Eases head pitch and roll to zero while keeping yaw, until both are within
		// lookResetPrecision degrees, the blend factor reaches 1, or a grab starts.
		while(counter < 1f && !isGrabbing && (isResettingX || isResettingZ)) {
			Transform playerHead = Helper.OBJECTS_PlayerHead.transform;
			Vector3 angles = playerHead.rotation.eulerAngles;
			isResettingX = Mathf.Abs(Mathf.DeltaAngle(angles.x, 0)) > lookResetPrecision;
			isResettingZ = Mathf.Abs(Mathf.DeltaAngle(angles.z, 0)) > lookResetPrecision;
			if(isResettingX || isResettingZ) {
				// The factor grows by lookAtGrabbedObjectVel times the fixed step each frame,
				// capped at 1; with 0.5 and a 0.02 step it reaches 1 after 100 frames.
				counter = Mathf.Min(1f, counter + lookAtGrabbedObjectVel * Time.fixedDeltaTime);
				Quaternion targetRotation = Quaternion.Lerp(playerHead.rotation, Quaternion.Euler((isResettingX)? 0 : playerHead.rotation.eulerAngles.x, playerHead.rotation.eulerAngles.y, (isResettingZ)? 0 : playerHead.rotation.eulerAngles.z), counter);
				playerHead.rotation = targetRotation;
				// Yields once per rendered frame, not once per physics step.
				yield return 0;
			}
		}
	}

	public void OnDrawGizmos() {
		if(isGrabbing) {
			// Draws only during a grab, because grabbedObject is null otherwise.
			Gizmos.DrawSphere(grabbedObject.worldCenterOfMass, Helper.MaxDirection(grabbedObject.collider.bounds.extents));
		}
	}

	public void OnGUI() {
		if(isGrabbing) {
			// FindTargetPoint also refreshes isAtMaxUp and isAtMaxDown on each GUI call; the
			// yellow line mirrors the direction to the object's origin away from it.
			Debug.DrawLine(transform.position, transform.position + FindTargetPoint(), Color.blue);
			Debug.DrawLine(transform.position, GrabbedPointWorld, Color.red);
			Debug.DrawLine(transform.position, transform.position + (transform.position-grabbedObject.position), Color.yellow);
		}
	}
}
