/*
 * Drives a physics boat through a lock. Each physics step it adds up a push from the selected
 * gate's cumulated flow, a continuous flow when both gates report an aperture of at least 0.1, and
 * a push from the boat's own pitch. It applies the total along negative x and turns part of it
 * into yaw torque. Engine thrust is added per frame while FullSpeedAhead is set. Collisions decide
 * the outcome: touching the objective slowly and aligned opens the win popup, and anything else
 * shows an alert and interrupts the program through CodeInterpreter.
 */
using UnityEngine;
using SwissArmyKnife;

public class BoatControl : Singleton<BoatControl>
{
    private Rigidbody _rigidBody;

    public WaterGate gateUpstream;
    public WaterGate gateDownstream;
    public Collider objective;
    public string nextSceneName;
    [Tooltip("The maximum objective collider impact force.")]
    public float maxBearableForce = 0.1f;
    [Tooltip("The minimum cumulatedflow needed for the boat to start moving with it.")]
    public float minForceToMove = 0.3f;
    [Tooltip("How effective are the different forces acting on the baot")]
    public float forceMultiplier = 1f;
    [Tooltip("How effective is the normal flow on the boat.")]
    public float forceMultiplierFlow = 1f;
    [Tooltip("How effective is the flow between two open door on the boat.")]
    public float forceMultiplierContinuousFlow = 1f;
    [Tooltip("How effective is the angle of the boat on its speed.")]
    public float forceMultiplierAngle = 0.01f;
    [Tooltip("The maximum boat pitch before it starts rotating.")]
    public float maxAngle = 2f;
    [Tooltip("The maximum boat direction before refusing entry.")]
    public float maxArriveAngle = 2f;
    [Tooltip("The maximum torque by frame.")]
    public float torqueMax = 0.1f;
    [Tooltip("Torque multiplied by this gives the strength of a force pushing the boat down the river.")]
    public float torqueMultiplier = 10f;
    [Tooltip("How strongly the arrow affect the boat")]
    public float movementMultiplier = 4f;
    [Tooltip("At which velocity does the movement key stop working.")]
    public float maxSpeed = 4f;
    private bool _fullSpeedAhead;

	void Start ()
	{
		// Time scale is global, so resetting it here makes physics run at normal speed in this
		// scene.
		Time.timeScale = 1;
		_rigidBody = GetComponent<Rigidbody>();
	}
	
	void FixedUpdate()
	{	
		// Calcul du débit d'eau total
	    WaterGate gate = GetGate();
		// The gate's cumulated flow counts only above minForceToMove and while its water joint is
		// shown; for example, 0.25 against the default 0.3 gives 0.
		float flow = gate.CumulatedFlow > minForceToMove && gate.WaterJointVisibleWhenOpen? gate.CumulatedFlow : 0.0f;
		flow *= forceMultiplierFlow * forceMultiplier;
		
		// Ouverture des vannes, qui provoque un débit avec pente sans porte ouverte.
		float aperture = Mathf.Min(gateUpstream.Aperture, gateDownstream.Aperture);
		// The smaller of the two apertures is used, so continuous flow needs both gates open, and
		// anything below 0.1 is ignored.
		if (aperture < 0.1f)
			aperture = 0;
		flow += aperture * forceMultiplierContinuousFlow * forceMultiplier;

		// Augmentation du débit, tel que l'inclinaison
		float rotation = ((transform.localEulerAngles.x + 180)%360) - 180 ;
		// Only the pitch beyond maxAngle adds flow: with maxAngle 2 and a pitch of -10, the term
		// is (-10 + 2) = -8 times the multipliers.
		if (Mathf.Abs(rotation) > maxAngle)
		    flow += (rotation - maxAngle * Mathf.Sign(rotation)) * forceMultiplierAngle * forceMultiplier;

        // Application du débit d'eau à l'accélération
	    _rigidBody.AddForce(-flow, 0f, 0f);

		// Calcul et application de la perte d'accélération vers l'avant grâce au rotation
		float torque = torqueMultiplier * flow;
		// Clamped to plus or minus torqueMax, so a strong flow cannot exceed that torque in one
		// step.
		torque = Mathf.Clamp(torque, -torqueMax, torqueMax);
	    _rigidBody.AddTorque(0, torque, 0);	
	}

    // Retourne la porte a prendre en compte.
	WaterGate GetGate()
    {
        // The mesh centre, not the pivot, decides which side of each gate the boat is on.
        Vector3 boatPosition = GetComponentInChildren<MeshRenderer>().bounds.center;
        // Outside the lock the gate on the boat's side is chosen, and the upstream gate sits at
        // the higher x.
        if (boatPosition.x > gateUpstream.transform.position.x)
            return gateUpstream;
        if (boatPosition.x < gateDownstream.transform.position.x)
            return gateDownstream;
        // Between the gates, a shown water joint takes priority, then the larger aperture, and on
        // a tie Finder.GetClosestComponent decides.
        if (gateUpstream.WaterJointVisibleWhenOpen && gateDownstream.WaterJointVisibleWhenOpen)
        {
            if (gateUpstream.Aperture > gateDownstream.Aperture)
                return gateUpstream;
            if (gateDownstream.Aperture > gateUpstream.Aperture)
                return gateDownstream;
            return Finder.GetClosestComponent<WaterGate>(boatPosition);
        }
        if (gateUpstream.WaterJointVisibleWhenOpen)
            return gateUpstream;
        if (gateDownstream.WaterJointVisibleWhenOpen)
            return gateDownstream;
        if (gateUpstream.Aperture > gateDownstream.Aperture)
            return gateUpstream;
        if (gateDownstream.Aperture > gateUpstream.Aperture)
            return gateDownstream;
        return Finder.GetClosestComponent<WaterGate>(boatPosition);
    }

	private void Update()
	{
		// Engine force is added per rendered frame, scaled by the frame's share of a physics step so
		// thrust does not depend on the frame rate, and only below maxSpeed.
		// The squared speed avoids a square root.
		if (_rigidBody.velocity.sqrMagnitude < (maxSpeed*maxSpeed) && _fullSpeedAhead)
			_rigidBody.AddForce(-movementMultiplier * Time.deltaTime / Time.fixedDeltaTime, 0, 0);
	}

	// Collision / Rencontre
	public void OnCollisionEnter(Collision collision)
	{

	    // Arrival is judged on speed first, then on heading.
	    if (collision.collider == objective) {
			// GetSpeed subtracts the engine share, so a boat still under thrust can pass this
			// check.
			if (GetSpeed() < maxBearableForce) {
			
				float rotation = transform.eulerAngles.y;
				// Yaw must be within maxArriveAngle of 90 or of -90 (that is, 270), so either
				// heading along the lock is accepted.
				if (IsAngleInRange(rotation, 90, maxArriveAngle) || IsAngleInRange(rotation,-90f, maxArriveAngle))
	            {
	                AlertWindow.Instance.OpenWinPopup();
	            }
	            else
	            {
	                AlertWindow.Instance.Open("Le bateau est en travers, et ne peut pas continuer.", "Ok");
	                CodeInterpreter.Instance.InterruptProgramForError();
	            }
			}
			else
			{
				AlertWindow.Instance.Open("Le bateau est arrivé trop vite.", "Ok");
				CodeInterpreter.Instance.InterruptProgramForError();
			}
	    }
		else
	    {
		    // Any other collider ends the run: a WorldWall supplies its own message, and anything
		    // else gets a generic damage message.
		    WorldWall wall = collision.collider.GetComponent<WorldWall>();
		    if (wall)
		    {
		        AlertWindow.Instance.Open(wall.errorMessage, "Ok");
		        CodeInterpreter.Instance.InterruptProgramForError();
		    }
		    else
		    {
		        AlertWindow.Instance.Open("Le bateau est trop abimé pour continuer.", "Ok");
		        CodeInterpreter.Instance.InterruptProgramForError();
		    }
		}
	}

	private float GetSpeed()
	{
		float movementSpeed = 0.0f;

		if(_fullSpeedAhead)
			movementSpeed--;

		// With thrust on, the result is the velocity minus movementMultiplier; for example, 3 - 4
		// = -1.
		return _rigidBody.velocity.magnitude + movementMultiplier * movementSpeed;
	}
	//only used for arrival
	private bool IsAngleInRange(float angle, float target, float range)
	{
		var a = angle - target;
		// Wraps the difference into -180 to 180; for example, angle 268 against -90 gives 358, and
		// Repeat(538, 360) - 180 = -2.
		a = Mathf.Repeat(a + 180, 360) - 180;
		return Mathf.Abs(a) < range;
	}

	public bool FullSpeedAhead
	{
		get { return _fullSpeedAhead; }
		set { _fullSpeedAhead = value; }
	}
}
