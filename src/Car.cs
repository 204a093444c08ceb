/*
 * Drives the player car: each Update reads touch input to tether the car to the active road's pin,
 * steer it round the pin and show drift smoke and wheel trails. On release, Update checks for a
 * perfect exit, applies a sideways pushback and detaches the rope. FixedUpdate sets the rigidbody
 * velocity, either along the transition line during a level-up or through ControlWithRope. Trigger
 * contacts do several jobs: they score index points, record the current road, push on straight
 * roads, start the first-run tutorial or kill the car on walls. Update and FixedUpdate share the
 * flags HasActiveRopeConnection, IsRotationStarted and IsDrifting, and TransitionStart,
 * TransitionMid and TransitionEnd step the transition multipliers in that order.
 */
using UnityEngine;
using GarnoNo;
using System.Collections;
using System;

public class Car : RGMonoBehaviour {
    #region Private Fields
    // serialized fields
    [SerializeField] private Transform leftWheelPosition;
    /// <summary>
    /// Where the right wheel trail spawns; SpawnTrails pairs it with leftWheelPosition.
    /// </summary>
    [SerializeField] private Transform rightWeelPosition;
    [SerializeField] private Rope rope;
    [SerializeField] private SpriteRenderer shadow;
    [SerializeField] private ParticleSystem smokeParticle;
    [SerializeField] private ParticleSystem perfectSmokeParticle;
    [SerializeField] private ParticleSystem perfectParticle;
    [SerializeField] private ParticleSystem dustParticle;
    [SerializeField] private ParticleSystem burningSmokeParticle;
    [SerializeField] private ParticleSystem burningParticle;
    
    /// <summary>
    /// Rate factor for the per-physics-step lerp of velocity toward its target, so a larger value
    /// makes the car settle onto its heading faster.
    /// </summary>
    [SerializeField] private float turnValue = 5;
    /// <summary>
    /// Base speed that every velocity target starts from; GetSpeed returns it without any
    /// multiplier.
    /// </summary>
    [SerializeField] private float defaultVelocity = 5;
    [SerializeField] private float rotationSpeed = 50;
    /// <summary>
    /// Set on each index point from global difficulty, from 1 at difficulty 0 to 1.4 at difficulty
    /// 1; only ControlWithRope uses it, not the transition.
    /// </summary>
    private float gameMultiplier = 1;
    
    // transition multipliers
    private float additionalVelocity = 1.0f;
    /// <summary>
    /// During a level-up the velocity multiplier is 4 from TransitionStart to TransitionMid and
    /// then 1, and the turn multiplier is 2 from TransitionMid to TransitionEnd and otherwise 1.
    /// </summary>
    private float additionalTurn = 1.0f;
    
    // effects
    private WheelTrail leftActiveTrail;
    /// <summary>
    /// The two trails are spawned and cleared together, so code tests only leftActiveTrail to learn
    /// whether both exist.
    /// </summary>
    private WheelTrail rightActiveTrail;
    
    // drift
    public bool IsDrifting;
    /// <summary>
    /// Exit direction (the end point's up vector) that the car's rotation eases toward while
    /// IsDrifting is set after a release.
    /// </summary>
    private Vector2 driftCorrectionDirection;
    /// <summary>
    /// Set once the car holds within the correct angle window; until release it makes
    /// ControlWithRope aim the car around the pin instead of straight ahead.
    /// </summary>
    private bool IsRotationStarted;
    
    /// <summary>
    /// Last road trigger entered; the tutorial's distance check uses it, and the transition physics
    /// waits for it to be set.
    /// </summary>
    private RoadObject currentRoad;
    #endregion
    #region Public Fields
    /// <summary>
    /// Colour given to wheel trails when they spawn.
    /// </summary>
    public Color CurrentTrailColor;
    /// <summary>
    /// True from the first held frame that finds a pin until release, TransitionStart or
    /// PinChanged; the false-to-true step plays the fling sound.
    /// </summary>
    public bool HasActiveRopeConnection { get; set; }
    #endregion
    [SerializeField] private TrailRenderer carTrail;
    
    /// <summary>
    /// Normal and perfect sprites of the selected car; SetNormalCar and SetPerfectCar swap between
    /// them.
    /// </summary>
    private Sprite carSprite;
    private Sprite carPerfectSprite;
    
    private void Start() {
        // Shows the car the player last selected.
        ChangeSelectedCar(CarUserDataManager.Instance.GetCurrentCarSetup());
    }
    /// <summary>
    /// Needs both wheel trails to exist; UpdateTireTrailColors does the same but does nothing when
    /// there are none.
    /// </summary>
    public void ChangeTrailColors(Color color) {
        leftActiveTrail.ChangeTrailColor(color);
        rightActiveTrail.ChangeTrailColor(color);
    }
    public void SetNormalCar() {
        spriteRenderer.sprite = carSprite;
    }
    public void SetPerfectCar() {
        spriteRenderer.sprite = carPerfectSprite;
    }
    /// <summary>
    /// Runs only between game start and finish. Steering, rope and trail logic run here each frame,
    /// and FixedUpdate turns the resulting flags into velocity.
    /// </summary>
    protected void Update() {
        // if started
        if (!MonoSingleton<GameManager>.Instance.IsStarted || MonoSingleton<GameManager>.Instance.IsFinished) return;
        
        // Moves the shadow first, so it follows the car even on frames that return early below.
        UpdateShadow();
        
        // While the tutorial runs, coming within PerfectEndPointDistance of the road's end point
        // tells TutorialSequence to ask for release.
        if (isTutorialInProgress) {
            float distance = (transform.position - currentRoad.GetEndPoint().position).xy().magnitude;
            if (distance < MonoSingleton<GameManager>.Instance.GameSettings.PerfectEndPointDistance) {
                isTutorialReleaseTime = true;
            }
        }
        
        // The tutorial counts as a held touch, so the car stays tethered while TutorialSequence
        // freezes and resumes time.
        if (InputManager.ScreenTouching || isTutorialInProgress) {
            var pin = MonoSingleton<RoadFactory>.Instance.GetActivePin();
            
            if (pin != null) {
                var road = MonoSingleton<RoadFactory>.Instance.GetActiveRoad().transform;
                
                // sign is 1 on a mirrored road (negative x scale) and 0 otherwise, and it adds 180
                // degrees to the bearing; e.g. a bearing of 30 becomes a targetAngle of 210 on a
                // mirrored road.
                int sign = road.localScale.x < 0 ? 1 : 0;
                var angleBetweenVector2 = Helper.AngleBetweenVector2(transform.position, pin.transform.position);
                var targetAngle = 180 * sign + angleBetweenVector2;
                var targetRotation = Quaternion.Euler(0, 0, targetAngle);

                float pivotAngle = road.localRotation.eulerAngles.z;
                // The car only latches onto the pin once its bearing lies within a half-turn
                // window that ends at the road's pivot rotation.
                bool hasCorrectAngle = false;
                
                // Mirrored road: the window is the open range (pivot - 180, pivot) on the raw
                // bearing. For a pivot above 180 the bearing is first made positive; e.g. a
                // bearing of -100 with pivot 270 becomes 100, which lies inside (90, 270).
                if (road.localScale.x < 0) {
                    if (road.localRotation.eulerAngles.z > 180) {
                        angleBetweenVector2 = Math.Abs(angleBetweenVector2);
                    }
                    hasCorrectAngle = angleBetweenVector2 > pivotAngle - 180 && angleBetweenVector2 < pivotAngle;
                } else {
                    // eulerAngles.z is 0 to 360; above 180 it is shifted to a negative angle so it
                    // compares with targetAngle, e.g. 300 becomes -60. A targetAngle above the pivot
                    // is taken a whole turn lower, so the window may reach below -180.
                    if (road.localRotation.eulerAngles.z > 180) {
                        pivotAngle = road.localRotation.eulerAngles.z - 360;
                    }
                    if (targetAngle > pivotAngle) targetAngle -= 360;
                    // E.g. pivot 300 becomes -60, giving the window [-240, -60]: a targetAngle of
                    // -100 passes, while 10 becomes -350 and fails.
                    hasCorrectAngle = targetAngle <= pivotAngle && targetAngle >= pivotAngle - 180;
                }
                
                if (hasCorrectAngle) {
                    // Only one smoke system emits: fever mode uses the perfect smoke and mutes the
                    // normal smoke, and otherwise the reverse.
                    if (MonoSingleton<GameManager>.Instance.IsFeverMode) {
                        var emissionModule = perfectSmokeParticle.emission;
                        emissionModule.rateOverDistance = 2.5f;
                        emissionModule = smokeParticle.emission;
                        emissionModule.rateOverDistance = 0;
                    } else {
                        var emissionModule = smokeParticle.emission;
                        emissionModule.rateOverDistance = 2.5f;
                        emissionModule = perfectSmokeParticle.emission;
                        emissionModule.rateOverDistance = 0;
                    }
                    
                    // Spawns trails only when none exist, so holding the angle keeps the same pair
                    // for the whole drift.
                    StartDriftTrails();
                    
                    IsRotationStarted = true;
                    
                    // The heading is offset 30 degrees from the target, -30 on unmirrored roads
                    // and +30 on mirrored ones, and the Slerp at DeltaTime * 5 eases toward it
                    // rather than snapping.
                    float by = sign == 0 ? -30 : 30;
                    transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(0, 0, targetAngle + by), TimeManager.DeltaTime * 5);
                    
                    // Called on every frame the angle window holds, linking the pin to the car's
                    // rigidbody.
                    pin.AttachToJoint(rigidbody2d);
                    
                    // Latching onto a pin cancels any drift correction left over from the previous
                    // release.
                    IsDrifting = false;
                }
                
                // The rope updates on every held frame with a pin, even outside the angle window;
                // its second argument is true only on the first frame of a connection.
                rope.CalculateForPin(pin, !HasActiveRopeConnection);
                if (!HasActiveRopeConnection) {
                    SoundManager.PlaySound(AudioTypes.RopeFling);
                }
                HasActiveRopeConnection = true;
            }
        } else {
            
            // On release
            if (HasActiveRopeConnection) {
                // Release order matters: CheckForPerfect and HandlePushback read the active road,
                // and UpdateActivePin then moves on to the next pin.
                CheckForPerfect();
                HandlePushback();
                
                var pin = MonoSingleton<RoadFactory>.Instance.GetActivePin();
                
                pin.DetachFromJoint();
                
                rope.Hide();
                
                MonoSingleton<RoadFactory>.Instance.UpdateActivePin();
            }
            
            // Called on every frame without a touch, and does nothing when no trails exist.
            FinalizeDriftTrails();
            
            HasActiveRopeConnection = false;
            IsRotationStarted = false;
        }
        
        // drift
        if (IsDrifting) {
            // Rotates the car only, by the angle AngleTo gives from the movement direction to the
            // exit direction, at rate DeltaTime * 8; velocity follows through ControlWithRope,
            // which lerps toward transform.up.
            Vector2 movementDirection = rigidbody2d.velocity.normalized;
            Vector2 correctionDirection = driftCorrectionDirection;
            float targetAngle = movementDirection.AngleTo(correctionDirection);

            transform.rotation = Quaternion.Slerp(transform.rotation, transform.rotation * Quaternion.Euler(0, 0f, targetAngle), TimeManager.DeltaTime * 8);
        } else if (!HasActiveRopeConnection) {
            // With neither drift nor rope the trails fade; while a rope is held they stay even
            // outside the angle window.
            FinalizeDriftTrails();
        }
    }
    private void UpdateShadow() {
        // Fixed world-space offset of 0.17 below the car, unaffected by its rotation.
        shadow.transform.position = transform.position + Vector3.down * 0.17f;
    }
    private void StartDriftTrails() {
        // A null left trail means no drift is active, so a new pair is spawned.
        if (leftActiveTrail == null) {
            SpawnTrails();
        }
    }
    private void FinalizeDriftTrails() {
        if (leftActiveTrail != null) {
            // Ends the drift visuals: the trails fade and both smoke systems stop emitting.
            RemoveTrails();
            var emissionModule = smokeParticle.emission;
            emissionModule.rateOverDistance = 0;
            emissionModule = perfectSmokeParticle.emission;
            emissionModule.rateOverDistance = 0;
        }
    }
    /// <summary>
    /// A perfect exit needs two things: the car must be within PerfectEndPointDistance of the
    /// road's perfect point, and its distance to the pivot must lie between the road's inner and
    /// outer perfect radii. When a road exists, exactly one of PerfectSuccess or PerfectFail is
    /// reported.
    /// </summary>
    private void CheckForPerfect() {
        RoadObject road = MonoSingleton<RoadFactory>.Instance.GetActiveRoad();

        if (road == null) return;
    
        Transform pivotPoint = road.GetPivotPoint();
        Transform perfectPoint = road.GetPerfectPoint();
        
        float distanceToEnd = (perfectPoint.position - transform.position).magnitude;
        float distanceToPivot = (transform.position - pivotPoint.position).magnitude;
        
        bool isAnglePerfect = distanceToEnd < MonoSingleton<GameManager>.Instance.GameSettings.PerfectEndPointDistance;
        bool isRadiusPerfect = distanceToPivot.Between(road.GetInnerPerfectRadius(), road.GetOuterPerfectRadius(), false);
        if (isAnglePerfect && isRadiusPerfect) {
            MonoSingleton<GameManager>.Instance.PerfectSuccess();
        } else {
            MonoSingleton<GameManager>.Instance.PerfectFail();
        }
    }
    /// <summary>
    /// Nudges the car sideways toward the road's exit after a release and starts drift correction,
    /// but only when the car's velocity already points within an acceptable angle of the exit
    /// direction.
    /// </summary>
    private void HandlePushback() {
    
        Transform nextExitPoint = MonoSingleton<RoadFactory>.Instance.GetActiveRoad().GetEndPoint();
        
        float targetToDegree = Helper.DirectionToDegree(nextExitPoint.up.xy());
        float velocityToDegree = Helper.DirectionToDegree(rigidbody2d.velocity.normalized);
        // Signed angle from velocity to the exit direction, multiplied by the road's x scale, so a
        // negative scale flips the sign on mirrored roads; e.g. exit 90, velocity 70 and scale -1
        // give -20.
        float degree = (targetToDegree - velocityToDegree) * MonoSingleton<RoadFactory>.Instance.GetActiveRoad().transform.localScale.x;
        
        // normalize between (-180,180)
        if (degree < -180) {
            // Wraps into (-180, 180); e.g. exit 350 and velocity 10 give 340, which becomes -20.
            degree = degree + 360;
        } else if (degree > 180) {
            degree = degree - 360;
        }
        
        // The limit falls from 50 degrees at difficulty 0 to 43 at difficulty 1; a wider miss
        // gives no push and no drift correction.
        float maxAcceptableAngle = Mathf.Lerp(50, 43, MonoSingleton<GameManager>.Instance.GlobalDifficulty);
        
        bool isAngleTooWide = Mathf.Abs(degree) > maxAcceptableAngle;
        
        if (isAngleTooWide) return;
        
        float deadZoneAngle = 0;
        
        Vector2 additionalForce = Vector2.zero;
        
        // A negative angle pushes toward the car's local left and a positive one toward its local
        // right; at exactly 0 the force stays zero.
        if (degree < -deadZoneAngle) {
            float lerp = Mathf.InverseLerp(-deadZoneAngle, -40, degree);
            additionalForce = Mathf.Lerp(0.1f, 0.1f, lerp) * Vector2.left;
        } else if (degree > deadZoneAngle) {
            float lerp = Mathf.InverseLerp(deadZoneAngle, 40, degree);
            additionalForce = Mathf.Lerp(0.1f, 0.1f, lerp) * Vector2.right;
        }

        // Scales by difficulty; e.g. degree -20 at difficulty 0 gives 0.1 * 0.15 = 0.015 to the
        // local left.
        additionalForce *= Mathf.Lerp(0.15f, 0.25f, MonoSingleton<GameManager>.Instance.GlobalDifficulty);

        IsDrifting = true;
        driftCorrectionDirection = nextExitPoint.up;
        
        // Rotates the local push into world space using the car's rotation before adding it to
        // velocity.
        Matrix4x4 transMatrix = new Matrix4x4();
        transMatrix.SetTRS(Vector3.zero, transform.rotation, Vector3.one);
        additionalForce = transMatrix * additionalForce;
        
        rigidbody2d.velocity += additionalForce;
    }
    
    /// <summary>
    /// Does nothing when no drift trails are active.
    /// </summary>
    public void UpdateTireTrailColors(Color color) {
        if (leftActiveTrail != null) {
            leftActiveTrail.ChangeTrailColor(color);
            rightActiveTrail.ChangeTrailColor(color);
        }
    }
    
    public void UpdateCarTrailColor(Color color) {
        carTrail.startColor = color;
        // The trail fades from the given colour to fully transparent.
        carTrail.endColor = color.ChangeAlpha(0);
    }
    
    public void UpdateCarTrailLength(float val) {
        // Trail lifetime in seconds, which sets how long the trail is.
        carTrail.time = val;
    }
    
    /// <summary>
    /// Runs only between game start and finish. It uses the transition physics while isInTransition
    /// is set and rope control otherwise.
    /// </summary>
    protected void FixedUpdate() {
        // if started
        if (!MonoSingleton<GameManager>.Instance.IsStarted || MonoSingleton<GameManager>.Instance.IsFinished) return;
        
        if (isInTransition) {
            // Transition physics waits until a road trigger has been entered.
            if (currentRoad) {
                // Offset from the car to the nearest point on the transition line, as
                // NearestPointOnLine gives it, used to pull the car back onto the road's centre
                // line.
                var correctionVector = transform.position.NearestPointOnLine(transitionDirection) - transform.position;
                // First eases velocity toward the facing at defaultVelocity * additionalVelocity,
                // e.g. 5 * 4 = 20 before TransitionMid. It then adds the centre-line correction at
                // LevelUpTransitionCorrectionSpeed.
                rigidbody2d.velocity = Vector2.Lerp(rigidbody2d.velocity, transform.up * defaultVelocity * additionalVelocity, Time.fixedDeltaTime * turnValue * additionalTurn);
                rigidbody2d.velocity = Vector2.Lerp(rigidbody2d.velocity, rigidbody2d.velocity + correctionVector.xy(), TimeManager.DeltaTime * MonoSingleton<GameManager>.Instance.GameSettings.LevelUpTransitionCorrectionSpeed);
            }
        } else {
            ControlWithRope();
        }
    }
    /// <summary>
    /// While rotating with a pin, the velocity target points along the pin bearing (plus 180 on
    /// mirrored roads). Otherwise it points along the car's facing at defaultVelocity *
    /// gameMultiplier.
    /// </summary>
    protected void ControlWithRope(){
        if (IsRotationStarted) {
            var direction = transform.up;
            Pin pin = MonoSingleton<RoadFactory>.Instance.GetActivePin();
            if (pin != null) {
                var road = MonoSingleton<RoadFactory>.Instance.GetActiveRoad().transform;
                if (road == null) return;
            
                int sign = road.localScale.x < 0 ? 1 : 0;
                var angleBetweenVector2 = Helper.AngleBetweenVector2(transform.position, pin.transform.position);
                var targetAngle = 180 * sign + angleBetweenVector2;
                
                // Rotating the up vector by targetAngle turns the bearing into a world direction.
                Matrix4x4 transMatrix = new Matrix4x4();
                transMatrix.SetTRS(Vector3.zero, Quaternion.Euler(0,0,targetAngle), Vector3.one);
                direction = transMatrix * Vector3.up;
            }
            
            // Tethered speed grows with rope length: 1x at 1.5 units or less (or with no pin), 1.5x
            // at 4.5 or more, e.g. 3 units gives 1.25x.
            float dist = pin != null ? (pin.transform.position - transform.position).xy().magnitude : 0f;
            // E.g. a rope of 3 units gives d = 0.5 and val = 1.25, so the target speed is
            // defaultVelocity * gameMultiplier * 1.25.
            float d = Mathf.InverseLerp(1.5f, 4.5f, dist);
            float val = Mathf.Lerp(1f, 1.5f, d);
            
            rigidbody2d.velocity = Vector2.Lerp(rigidbody2d.velocity, direction * defaultVelocity * gameMultiplier * val, Time.fixedDeltaTime * turnValue);
        } else {
            rigidbody2d.velocity = Vector2.Lerp(rigidbody2d.velocity, transform.up * defaultVelocity * gameMultiplier, Time.fixedDeltaTime * turnValue);
        }
    }
    
    /// <summary>
    /// Takes two trails from the pool and parents them to the car, so they follow the wheels. Each
    /// gets the current colour and the car's sorting layer, and the tire screech starts.
    /// </summary>
    private void SpawnTrails() {
        leftActiveTrail = MonoSingleton<ObjectPooler>.Instance.GetPooledObject<WheelTrail>();
        leftActiveTrail.transform.position = leftWheelPosition.position;
        leftActiveTrail.transform.SetParent(gameObject.transform);
        leftActiveTrail.ChangeTrailColor(CurrentTrailColor);
        
        rightActiveTrail = MonoSingleton<ObjectPooler>.Instance.GetPooledObject<WheelTrail>();
        rightActiveTrail.transform.position = rightWeelPosition.position;
        rightActiveTrail.transform.SetParent(gameObject.transform);
        rightActiveTrail.ChangeTrailColor(CurrentTrailColor);
        
        leftActiveTrail.ChangeSortingLayer(spriteRenderer.sortingLayerName);
        rightActiveTrail.ChangeSortingLayer(spriteRenderer.sortingLayerName);
        
        SoundManager.PlayTireScreech(0.2f);
    }
    /// <summary>
    /// Fades the trails and re-parents them to the car's parent so the marks stay where they were
    /// drawn. Clearing the fields marks that no drift is active.
    /// </summary>
    private void RemoveTrails() {
        leftActiveTrail.Fadeout();
        rightActiveTrail.Fadeout();
        leftActiveTrail.transform.SetParent(transform.parent);
        rightActiveTrail.transform.SetParent(transform.parent);
        leftActiveTrail = null;
        rightActiveTrail = null;
        
        SoundManager.StopTireScreech(0.1f);
    }
    
    /// <summary>
    /// Index points score and raise speed, road triggers set currentRoad, and wall triggers end the
    /// run.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D other){
        if (other.gameObject.CompareTag("IndexPoint")) {
            PointCollider pointCollider = other.GetComponent<PointCollider>();
            PointIndexText indexText = pointCollider.PointIndex;
            
            indexText.LightText();
            
            MonoSingleton<MissionsManager>.Instance.EventReport(MissionsType.Score, 1);
            
            // Score is set to the point's index, not incremented, so it equals the last index
            // point passed.
            MonoSingleton<GameManager>.Instance.Score = indexText.Index;
            
            float difficulty = MonoSingleton<GameManager>.Instance.GlobalDifficulty;
            // E.g. difficulty 0.5 gives gameMultiplier 1.2.
            gameMultiplier = Mathf.Lerp(1f, 1.4f, difficulty);
            
            if (pointCollider.IsSortChanger) {
                // Toggles between the Car and OverCar layers so the car can pass under or over
                // crossing roads.
                ChangeSortingLayerOfCar(spriteRenderer.sortingLayerName == "Car" ? "OverCar" : "Car");
            }
        } else if (other.gameObject.CompareTag("Road")) {
            currentRoad = other.GetComponent<RoadObject>();
            
            // Straight roads with HasForce give a one-off push along the car's facing; other road
            // types start the tutorial until it has been shown.
            if (currentRoad is RoadStraight) {
                var roadStraight = currentRoad as RoadStraight;
                if (roadStraight.HasForce) {
                    rigidbody2d.AddForce(transform.up * roadStraight.Force);
                }
            } else {
                if (!CarUserDataManager.Instance.IsTutorialShown) {
                    StartCoroutine(TutorialSequence());
                }
            }
        } else if (other.gameObject.CompareTag("RoadWall")) {
            // KILL
            if (MonoSingleton<GameManager>.Instance.IsFinished) return;
            
            // This point is reached only while the game is not finished, so a finished run is not
            // killed again.
            KillCar();
        }
    }
    /// <summary>
    /// Shared with Update: while the tutorial runs the car stays tethered, and
    /// isTutorialReleaseTime is set near the road's end point.
    /// </summary>
    private bool isTutorialInProgress = false;
    private bool isTutorialReleaseTime = false;
    /// <summary>
    /// First-run tutorial on a curve: it freezes time and prompts a tap, lets time run only while
    /// the screen is held, then freezes again near the end point and prompts a release. Afterwards
    /// it marks the tutorial as shown and ramps time back in.
    /// </summary>
    IEnumerator TutorialSequence() {
        yield return new WaitForSeconds(0.15f);
        // Halves the physics step for the tutorial; the final line doubles it back.
        Time.fixedDeltaTime *= 0.5f;
        
        float timer = 0;
        // With timeScale 0 the car stays frozen until the first touch.
        Time.timeScale = 0;
        isTutorialInProgress = true;
        
        ShowTapAndHoldTutorial();
        
        while (!InputManager.ScreenTouching) {
            yield return null;
        }
        
        HideTapAndHoldTutorial();
        
        bool isTutorialShowing = false;
        
        // Time runs only while the screen is held, and the hold prompt appears each time the touch
        // is lifted early.
        while(!isTutorialReleaseTime) {
            if (!InputManager.ScreenTouching) {
                Time.timeScale = 0;
                if (!isTutorialShowing) {
                    ShowHoldTutorial();
                    isTutorialShowing = true;
                }
            } else {
                Time.timeScale = 1f;
                if (isTutorialShowing) {
                    HideHoldTutorial();
                    isTutorialShowing = false;
                }
            }
            yield return null;
        }
        
        Time.timeScale = 0;
        ShowReleaseTutorial();
        
        while (InputManager.ScreenTouching) {
            yield return null;
        }
        
        HideReleaseTutorial();
        
        isTutorialInProgress = false;
        
        CarUserDataManager.Instance.IsTutorialShown = true;
        
        timer = 0;
        // CONTINUE
        float resumeTime = 0.5f;
        // Uses unscaled time because scaled time is zero here; e.g. after 0.25 real seconds the
        // timeScale is 0.5.
        while (timer < resumeTime) {
            timer += Time.unscaledDeltaTime;
            Time.timeScale = Mathf.Lerp(0, 1, timer / resumeTime);
            yield return null;
        }
        
        Time.timeScale = 1;
        Time.fixedDeltaTime *= 2f;
    }
    private void ShowTapAndHoldTutorial() {
        MonoSingleton<GameManager>.Instance.Tutorial.ShowTapAndHold();
    }
    private void HideTapAndHoldTutorial() {
        MonoSingleton<GameManager>.Instance.Tutorial.Hide();
    }
    private void ShowHoldTutorial() {
        MonoSingleton<GameManager>.Instance.Tutorial.ShowHold();
    }
    private void HideHoldTutorial() {
        MonoSingleton<GameManager>.Instance.Tutorial.Hide();
    }
    private void ShowReleaseTutorial() {
        MonoSingleton<GameManager>.Instance.Tutorial.ShowRelease();
    }
    private void HideReleaseTutorial() {
        MonoSingleton<GameManager>.Instance.Tutorial.Hide();
    }
    
    #region CarMovement
    /// <summary>
    /// Order: stop the car and its trails, report the crash, show burning effects and blacken the
    /// sprite, then save the score and finish the game with the high-score result.
    /// </summary>
    public void KillCar() {
        SoundManager.PlaySound(AudioTypes.Explosion);
        rigidbody2d.velocity = Vector2.zero;
        if (leftActiveTrail != null) {
            RemoveTrails();
        }
        
        MonoSingleton<MissionsManager>.Instance.EventReport(MissionsType.Crashes, 1);

        burningSmokeParticle.Play();
        burningParticle.Play();
        spriteRenderer.color = Color.black;
        
        bool isNewHighscore = CarUserDataManager.Instance.AddNewScore(MonoSingleton<GameManager>.Instance.Score);

        MonoSingleton<GameManager>.Instance.CompleteEndGame(isNewHighscore);
    }
    
    /// <summary>
    /// Places the car on the next straight road with that road's rotation. It then clears the
    /// burning, smoke, drift and rope states, matches the road's layer and moves to the next pin.
    /// </summary>
    public void ReviveCar() {
        var nextStraightRoad = MonoSingleton<RoadFactory>.Instance.GetNextStraightRoad();
        transform.position = nextStraightRoad.transform.position;
        transform.rotation = nextStraightRoad.transform.rotation;
        
        burningSmokeParticle.Stop();
        burningParticle.Stop();
        
        var emissionModule = smokeParticle.emission;
        emissionModule.rateOverDistance = 0;
        emissionModule = perfectSmokeParticle.emission;
        emissionModule.rateOverDistance = 0;
        
        spriteRenderer.color = Color.white;
        
        IsDrifting = false;
        
        rope.Hide();
        
        // A road on OverRoad puts the car on OverCar; any other road puts it on Car.
        ChangeSortingLayerOfCar(nextStraightRoad.GetSortingLayerName() == "OverRoad" ? "OverCar" : "Car");
        
        MonoSingleton<RoadFactory>.Instance.UpdateActivePin();
        
        UpdateShadow();
    }
    
    /// <summary>
    /// Returns the base speed only, without gameMultiplier, rope or transition factors.
    /// </summary>
    public float GetSpeed() {
        return defaultVelocity;
    }
    
    /// <summary>
    /// Line from the transition road's position along its up vector; FixedUpdate pulls the car
    /// toward it.
    /// </summary>
    private Ray transitionDirection;
    private bool isInTransition = false;
    
    /// <summary>
    /// Begins a level-up transition. It swaps effects, drops any rope without a perfect check or
    /// pushback, and clears drift. It then snaps the car to the road's rotation and sets a speed
    /// multiplier of 4.
    /// </summary>
    public void TransitionStart(RoadObject road) {
        perfectParticle.Play();
        dustParticle.Stop(true, ParticleSystemStopBehavior.StopEmitting);
        
        var emissionModule = perfectSmokeParticle.emission;
        emissionModule.rateOverDistance = 0;
        emissionModule = smokeParticle.emission;
        emissionModule.rateOverDistance = 0;
        
        transitionDirection = new Ray(road.transform.position, road.transform.up);
        
        if (HasActiveRopeConnection) {
            var pin = MonoSingleton<RoadFactory>.Instance.GetActivePin();
            pin.DetachFromJoint();
            rope.Hide();
            MonoSingleton<RoadFactory>.Instance.UpdateActivePin();
        }
        HasActiveRopeConnection = false;
        IsRotationStarted = false;
        IsDrifting = false;
        
        SoundManager.PlaySound(AudioTypes.LevelUp);
        
        additionalVelocity = 4.0f;
        isInTransition = true;
        
        rigidbody2d.rotation = road.transform.rotation.eulerAngles.z;
        
        transform.rotation = road.transform.rotation;
        // The new velocity points in the direction Helper.DegreeToDirection gives for the road
        // angle plus 90, with the size of the old vertical velocity; e.g. a velocity of (3, -4)
        // keeps a speed of 4.
        rigidbody2d.velocity = Helper.DegreeToDirection(road.transform.rotation.eulerAngles.z + 90f) * Mathf.Abs(rigidbody2d.velocity.y);
        
        if (leftActiveTrail != null) {
            RemoveTrails();
        }
    }
    
    /// <summary>
    /// Second phase: speed returns to normal, and the turn multiplier doubles so the car settles
    /// onto the line faster.
    /// </summary>
    public void TransitionMid() {
        dustParticle.Play();
        perfectParticle.Stop(true, ParticleSystemStopBehavior.StopEmitting);
    
        additionalVelocity = 1.0f;
        additionalTurn = 2.0f;
    }
    
    /// <summary>
    /// Ends the transition; FixedUpdate goes back to rope control.
    /// </summary>
    public void TransitionEnd() {
        additionalTurn = 1.0f;
        isInTransition = false;
    }
    #endregion
    
    #region OtherMethods
    /// <summary>
    /// Moves the car's physics layer, sprite, shadow, particles, trails and rope to the given name
    /// as one unit, and does nothing when the sprite is already on it.
    /// </summary>
    public void ChangeSortingLayerOfCar(string sortingLayer) {
        if (spriteRenderer.sortingLayerName == sortingLayer) 
            return;
    
        gameObject.layer = LayerMask.NameToLayer(sortingLayer);
        spriteRenderer.sortingLayerName = sortingLayer;
        shadow.sortingLayerName = sortingLayer;
        
        smokeParticle.GetComponent<Renderer>().sortingLayerName = sortingLayer;
        perfectSmokeParticle.GetComponent<Renderer>().sortingLayerName = sortingLayer;
        burningSmokeParticle.GetComponent<Renderer>().sortingLayerName = sortingLayer;
        burningParticle.GetComponent<Renderer>().sortingLayerName = sortingLayer;
        perfectParticle.GetComponent<Renderer>().sortingLayerName = sortingLayer;
        dustParticle.GetComponent<Renderer>().sortingLayerName = sortingLayer;
        
        carTrail.GetComponent<Renderer>().sortingLayerName = sortingLayer;
        
        rope.ChangeSortingLayer(sortingLayer);
        
        if (leftActiveTrail != null) {
            leftActiveTrail.ChangeSortingLayer(sortingLayer);
            rightActiveTrail.ChangeSortingLayer(sortingLayer);
        }
    }
    #endregion
    
    #region GettersAndSetters
    /// <summary>
    /// Drops the rope when the active pin is replaced; unlike the release path it tolerates a null
    /// pin or rope and skips the perfect check and pushback.
    /// </summary>
    public void PinChanged(){
        if (HasActiveRopeConnection) {
            var pin = MonoSingleton<RoadFactory>.Instance.GetActivePin();
            if (pin != null) {
                pin.DetachFromJoint();
            }
            if (rope != null) {
                rope.Hide();
            }
            HasActiveRopeConnection = false;
            IsRotationStarted = false;
        }
    }

    /// <summary>
    /// Updates both the car and shadow sprites and keeps the perfect sprite for SetPerfectCar.
    /// </summary>
    public void ChangeSelectedCar(CarSetup carDetails) {
        carSprite = carDetails.Image;
        carPerfectSprite = carDetails.PerfectImage;
        spriteRenderer.sprite = carSprite;
        shadow.sprite = carDetails.Image;
    }
    #endregion
}
