/*
 * Drives a player tank's mouse-look, aiming and scope zoom, and switches its HUD sets. Each frame,
 * Update adds mouse movement to mouseRotation, clamps it, and applies it to the phantom camera.
 * The phantom target then turns toward a raycast hit point, or toward the phantom camera, at a
 * limited rate. That target is clamped and copied onto the turret and barrel. ScopeIn and ScopeOut
 * swap cameras and HUD sets and recompute sensitivity from zoomLevel. Start must run first,
 * because the other methods read the Initialization component it caches.
 */
using UnityEngine;

public class CameraControl : MonoBehaviour
{
    /// <summary>
    /// Counts the zoom steps taken while scoped, starting at 1; each step moves the aim camera's
    /// field of view by 15 degrees.
    /// </summary>
    public int zoomLevel = 1;
    public bool isAiming;
    /// <summary>
    /// Accumulated look angles: x is yaw and is wrapped into [0, 360); y is pitch and is kept out
    /// of the range (90, 270) by ClampAngle.
    /// </summary>
    public Vector3 mouseRotation = new Vector3(0f, 0f, 0f);

    private Vector3 targetRotationClamped;
    private Initialization tank;
    /// <summary>
    /// Hit result reused by the per-frame raycast from the third-person camera.
    /// </summary>
    private RaycastHit aimInfo;

    private void Start()
    {
        // Caches the component that every other method reads its HUD objects, cameras and settings
        // from.
        tank = GetComponent<Initialization>();
        if (!tank.isPlayer)
        {
            // Non-player tanks start with both HUD sets hidden.
            SetAimHUD(false);
            SetGeneralHUD(false);
        }
    }

    public void SetAimHUD(bool isActive)
    {
        tank.aimCornerTL.SetActive(isActive);
        tank.aimCornerTR.SetActive(isActive);
        tank.aimCornerBL.SetActive(isActive);
        tank.aimCornerBR.SetActive(isActive);
        tank.aimWallT.SetActive(isActive);
        tank.aimWallB.SetActive(isActive);
        tank.aimWallL.SetActive(isActive);
        tank.aimWallR.SetActive(isActive);
        tank.aimGuidelineL.SetActive(isActive);
        tank.aimGuidelineR.SetActive(isActive);
        tank.aimPowerHUD.SetActive(isActive);
        tank.aimPowerBar.SetActive(isActive);
        tank.aimReloadHUD.SetActive(isActive);
        tank.aimReloadBar.SetActive(isActive);
        tank.aimDot.SetActive(isActive);
        tank.aimChasseDirection.SetActive(isActive);
        tank.aimTurretDirection.SetActive(isActive);
        tank.aimCameraDirection.SetActive(isActive);
    }

    public void SetGeneralHUD(bool isActive)
    {
        // Fetches the component here as well, so this method does not depend on Start having run.
        tank = GetComponent<Initialization>();
        tank.healthHUD.SetActive(isActive);
        tank.healthBar.SetActive(isActive);
        tank.healthText.SetActive(isActive);
        tank.armorHUD.SetActive(isActive);
        tank.armorBar.SetActive(isActive);
        tank.armorText.SetActive(isActive);
        tank.powerHUD.SetActive(isActive);
        tank.powerBar.SetActive(isActive);
        tank.weaponName.SetActive(isActive);
        tank.weaponImage.SetActive(isActive);
        tank.speedHUD.SetActive(isActive);
        tank.speedText.SetActive(isActive);
        tank.speedometerHUD.SetActive(isActive);
        tank.speedometerBar.SetActive(isActive);
        tank.speedometerLimit.SetActive(isActive);
        tank.reloadHUD.SetActive(isActive);
        tank.reloadBar.SetActive(isActive);

    }


    public void ScopeIn()
    {
        SetAimHUD(true);
        SetGeneralHUD(false);
        isAiming = true;

        tank.cameraThirdPerson.SetActive(false);
        tank.cameraAim.SetActive(true);

        // Scales sensitivity between normal and scoped by 20% per zoom level. For example, with
        // sensitivity 2, scoped 1 and zoomLevel 1, the result is 2 - 1 * 0.2 = 1.8.
        tank.sensitivityCurrent = tank.sensitivity - (tank.sensitivity - tank.sensitivityScoped) * (.20f * zoomLevel);
    }

    public void ScopeOut()
    {
        SetAimHUD(false);
        SetGeneralHUD(true);
        isAiming = false;

        tank.cameraThirdPerson.SetActive(true);
        tank.cameraAim.SetActive(false);
        tank.sensitivityCurrent = tank.sensitivity;

    }

    private float ClampAngle(float angle, float maxAngle, float minAngle)
    {
        // Wraps all three angles into [0, 360). midAngle is half the sum of the limits and splits
        // the circle into the side that snaps to maxAngle and the side that snaps to minAngle.
        angle = Mathf.Repeat(angle, 360);
        maxAngle = Mathf.Repeat(maxAngle, 360);
        minAngle = Mathf.Repeat(minAngle, 360);
        float midAngle = Mathf.Repeat((Mathf.Abs(maxAngle) + Mathf.Abs(minAngle)) / 2, 360);

        if (maxAngle == 360) { maxAngle++; }
        if (minAngle == 360) { minAngle++; }

        // Worked example with max 270 and min 90, so mid is 180. An angle of 200 gives max(200,
        // 270) = 270, and 300 stays 300. An angle of 100 gives min(100, 90) = 90, and 45 stays 45.
        // Angles inside (90, 270) are pushed to the nearer edge.
        if (maxAngle >= midAngle)
        {
            if (angle > midAngle)
            {
                return Mathf.Max(angle, maxAngle);
            }
            else
            {
                return Mathf.Min(angle, minAngle);
            }
        }
        else
        {
            if (angle < midAngle)
            {
                return Mathf.Max(angle, maxAngle);
            }
            else
            {
                return Mathf.Min(angle, minAngle);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (tank.isPlayer)
        {
            //rotation check if in or out of range (Rotate Mouselook)
            if (!tank.paused && !tank.inventoryOpen)
            {
                // Mouse deltas are scaled by the current sensitivity, so scoped zoom levels turn
                // more slowly.
                mouseRotation += new Vector3(Input.GetAxis("Mouse X") * tank.sensitivityCurrent, Input.GetAxis("Mouse Y") * tank.sensitivityCurrent);
                // Yaw wraps freely while pitch is limited, so the camera cannot flip over the top
                // or bottom.
                mouseRotation = new Vector3(Mathf.Repeat(mouseRotation.x, 360f), ClampAngle(mouseRotation.y, 270.0f, 90));
            }
            // While scoped, the aim HUD indicators rotate to show how far the camera is turned
            // from the barrel or turret and from the chassis.
            if (isAiming)
            {
                if (tank.turret == Initialization.TurretParts.none)
                {
                    tank.aimTurretDirection.transform.eulerAngles = new Vector3(0, 0, tank.phantomCamera.transform.eulerAngles.y - tank.barrelObject.transform.eulerAngles.y);
                    // Without a turret, the view is limited relative to the hull's own yaw and
                    // pitch, because only the barrel can move.
                    mouseRotation.x = ClampAngle(mouseRotation.x, -tank.horizontalClamp - transform.eulerAngles.y, tank.horizontalClamp - transform.eulerAngles.y);
                    mouseRotation.y = ClampAngle(mouseRotation.y, tank.verticalClampTopNoTurret + transform.eulerAngles.x, tank.verticalClampBottomNoTurret + transform.eulerAngles.x);
                }
                else
                {
                    tank.aimTurretDirection.transform.eulerAngles = new Vector3(0, 0, tank.phantomCamera.transform.eulerAngles.y - tank.turretObject.transform.eulerAngles.y);
                    // With a turret, only pitch is limited while scoped, since the turret can turn
                    // all the way round.
                    mouseRotation.y = ClampAngle(mouseRotation.y, tank.verticalClampTopTurret, tank.verticalClampBottomTurret);
                }

                tank.aimChasseDirection.transform.eulerAngles = new Vector3(0, 0, tank.phantomCamera.transform.eulerAngles.y - transform.root.transform.eulerAngles.y);
                tank.aimCameraDirection.transform.rotation = tank.aimChasseDirection.transform.rotation;
            }
            //phantomCamera apply rotation
            tank.phantomCamera.transform.rotation = Quaternion.Euler(mouseRotation.y, -mouseRotation.x, 0);
            // Outside the scope, the phantom aim points at what the third-person camera sees
            // within 1000 units, which corrects for the offset between camera and barrel. When
            // scoped, or when nothing is hit, the phantom target follows the phantom camera's
            // rotation directly.
            if (Physics.Raycast(tank.cameraThirdPerson.transform.position, tank.cameraThirdPerson.transform.forward, out aimInfo, 1000f) && !isAiming)
            {
                Debug.DrawRay(Camera.main.transform.position, Camera.main.transform.forward * 1000f, Color.yellow, Time.deltaTime);
                Debug.DrawRay(tank.phantomTarget.transform.position, tank.phantomTarget.transform.forward * 1000f, Color.red, Time.deltaTime);
                tank.phantomAim.transform.LookAt(aimInfo.point);
                // RotateTowards limits the turn to turretRotationRate degrees per second, so the
                // gun lags behind the view.
                tank.phantomTarget.transform.localRotation = Quaternion.RotateTowards(tank.phantomTarget.transform.localRotation, tank.phantomAim.transform.localRotation, tank.turretRotationRate * Time.deltaTime);
            }
            else
            {
                Debug.DrawRay(Camera.main.transform.position, Camera.main.transform.forward * 1000f, Color.red, Time.deltaTime);
                Debug.DrawRay(tank.phantomTarget.transform.position, tank.phantomTarget.transform.forward * 1000f, Color.red, Time.deltaTime);
                tank.phantomTarget.transform.localRotation = Quaternion.RotateTowards(tank.phantomTarget.transform.localRotation, tank.phantomCamera.transform.localRotation, tank.turretRotationRate * Time.deltaTime);
            }
            if (tank.turret == Initialization.TurretParts.none)
            {
                // Clamps the phantom target in local space before it is copied to the gun. Without
                // a turret, yaw is clamped as well as pitch.
                tank.phantomTarget.transform.localRotation = Quaternion.Euler(ClampAngle(tank.phantomTarget.transform.localEulerAngles.x, tank.verticalClampTopNoTurret, tank.verticalClampBottomNoTurret), ClampAngle(tank.phantomTarget.transform.localEulerAngles.y, -tank.horizontalClamp, tank.horizontalClamp), tank.phantomTarget.transform.localEulerAngles.z);
            }
            else
            {
                tank.phantomTarget.transform.localRotation = Quaternion.Euler(ClampAngle(tank.phantomTarget.transform.localEulerAngles.x, tank.verticalClampTopTurret, tank.verticalClampBottomTurret), tank.phantomTarget.transform.localEulerAngles.y, tank.phantomTarget.transform.localEulerAngles.z);
            }
            //apply phantom camera rotation to turret/barrel
            if (!tank.isDead)
            {
                if (tank.turret == Initialization.TurretParts.none)
                {
                    // Without a turret, the barrel takes both pitch and yaw.
                    tank.barrelObject.transform.localRotation = Quaternion.Euler(tank.phantomTarget.transform.localEulerAngles.x, tank.phantomTarget.transform.localEulerAngles.y, 0);
                }
                else
                {
                    // With a turret, yaw goes to the turret and pitch goes to the barrel.
                    tank.turretObject.transform.localRotation = Quaternion.Euler(0, tank.phantomTarget.transform.localEulerAngles.y, 0);
                    tank.barrelObject.transform.localRotation = Quaternion.Euler(tank.phantomTarget.transform.localEulerAngles.x, 0, 0);
                }
            }
            //Zoom check
            if (!tank.isDead && !tank.paused && !tank.inventoryOpen)
            {
                // The right mouse button toggles the scope.
                if (Input.GetMouseButtonDown(1) && !isAiming)
                {
                    ScopeIn();
                }
                else if (Input.GetMouseButtonDown(1) && isAiming)
                {
                    ScopeOut();
                }
                // The field of view moves in steps of 15 within 15 to 90, and each step changes
                // zoomLevel by one. Sensitivity is recomputed with the same formula as ScopeIn.
                if (Input.mouseScrollDelta.y < 0 && tank.cameraAim.GetComponent<Camera>().fieldOfView < 90 && isAiming)
                {
                    tank.cameraAim.GetComponent<Camera>().fieldOfView += 15;
                    zoomLevel = zoomLevel - 1;
                    tank.sensitivityCurrent = tank.sensitivity - (tank.sensitivity - tank.sensitivityScoped) * (.20f * zoomLevel);
                }
                else if (Input.mouseScrollDelta.y > 0 && tank.cameraAim.GetComponent<Camera>().fieldOfView > 15 && isAiming)
                {
                    tank.cameraAim.GetComponent<Camera>().fieldOfView -= 15;
                    zoomLevel = zoomLevel + 1;
                    tank.sensitivityCurrent = tank.sensitivity - (tank.sensitivity - tank.sensitivityScoped) * (.20f * zoomLevel);
                }
            }
            else
            {
                // Death, pause or an open inventory forces the scope out on every frame in which
                // any of them holds.
                ScopeOut();
            }
        }
    }
}
