/*
 * Recolors a tank or tower with light, mid and dark materials from GameControl, blue for the
 * friendly team and red otherwise. Setting setColor triggers one recolor on the next Update, and
 * ChangeColor can also be called directly. ChangeColor caches the Initialization component and
 * then calls ColorSwap. ColorSwap branches on the GameObject's name: "Tonk" colors the hull,
 * armor, barrel, girders, turret and wheels according to the parts recorded in Initialization, and
 * "Tower" colors the base, barrel and cap. Child parts are found by their names in the hierarchy,
 * so these strings must match the prefab.
 */
using UnityEngine;

public class TankColorSwap : MonoBehaviour
{
    /// <summary>
    /// Assigned only in ChangeColor. The Tonk branch of ColorSwap reads it, so ColorSwap has to run
    /// through ChangeColor.
    /// </summary>
    Initialization tank;

    public bool friendly; //What team color to look like
    public bool setColor; //Whether or not to set the color of the tank parts

    void Update()
    {
        if (setColor)
        {
            // The flag is cleared before recoloring, so each time it is set the recolor happens
            // once rather than every frame.
            setColor = false;
            ChangeColor(friendly);
        }
    }

    public void ChangeColor(bool isFriendly)
    {
        // Fetched here rather than in Start, so it is set whenever ChangeColor is called, even
        // before Start has run.
        tank = GetComponent<Initialization>();

        if (isFriendly)
        {
            ColorSwap(GameControl.blueLight, GameControl.blueMid, GameControl.blueDark);
        }
        else
        {
            ColorSwap(GameControl.redLight, GameControl.redMid, GameControl.redDark);
        }
    }

    void ColorSwap(Material matLight, Material matMid, Material matDark)
    {
        // Objects with any other name get no material changes. Towers receive the name "Tower" in
        // TowerOfTurretsControl.SpawnTower.
        if (name == "Tonk")
        {
            //Hull
            GetComponent<Renderer>().material = matLight;

            //Armor
            if (tank.armorLevel == Initialization.ArmorParts.medium || tank.armorLevel == Initialization.ArmorParts.heavy)
            {
                // The medium plates are colored for both the medium and heavy levels. Heavy adds
                // the extra plates below, so a heavy tank gets both sets.
                transform.Find("Armor - Medium").Find("Armor - Back").GetComponent<Renderer>().material = matDark;
                transform.Find("Armor - Medium").Find("Armor - Front").GetComponent<Renderer>().material = matDark;
                transform.Find("Armor - Medium").Find("Armor - Left").GetComponent<Renderer>().material = matDark;
                transform.Find("Armor - Medium").Find("Armor - Right").GetComponent<Renderer>().material = matDark;
            }
            if (tank.armorLevel == Initialization.ArmorParts.heavy)
            {
                transform.Find("Armor - Heavy").Find("Armor - Front Corner L").GetComponent<Renderer>().material = matDark;
                transform.Find("Armor - Heavy").Find("Armor - Front Corner R").GetComponent<Renderer>().material = matDark;
                transform.Find("Armor - Heavy").Find("Armor - Lower Glacis Back").GetComponent<Renderer>().material = matDark;
                transform.Find("Armor - Heavy").Find("Armor - Lower Glacis Front").GetComponent<Renderer>().material = matDark;
                transform.Find("Armor - Heavy").Find("Armor - Top B").GetComponent<Renderer>().material = matDark;
                transform.Find("Armor - Heavy").Find("Armor - Top Corner L").GetComponent<Renderer>().material = matDark;
                transform.Find("Armor - Heavy").Find("Armor - Top Corner R").GetComponent<Renderer>().material = matDark;
                transform.Find("Armor - Heavy").Find("Armor - Top F").GetComponent<Renderer>().material = matDark;
                transform.Find("Armor - Heavy").Find("Armor - Top Full").GetComponent<Renderer>().material = matDark;
            }

            //Barrel
            tank.barrelObject.GetComponent<Renderer>().material = matDark;

            //Girders
            if (tank.girders == Initialization.GirderParts.girder || tank.girders == Initialization.GirderParts.sideSkirts)
            {
                // Both girder setups have the two base girders. The side-skirt setup also colors
                // its skirts dark, below.
                transform.Find("Girder - L").GetComponent<Renderer>().material = matMid;
                transform.Find("Girder - R").GetComponent<Renderer>().material = matMid;
            }
            if (tank.girders == Initialization.GirderParts.sideSkirts)
            {
                transform.Find("Girder - Side Skirt L").GetComponent<Renderer>().material = matDark;
                transform.Find("Girder - Side Skirt R").GetComponent<Renderer>().material = matDark;
            }

            //Turret
            tank.turretObject.GetComponent<Renderer>().material = matMid;

            //Wheels
            if (tank.tracks == Initialization.TrackParts.wheels)
            {
                // Only the wheels setting uses the bare wheel set. Every other track setting uses
                // the tracked set, whose two track meshes get the dark material.
                transform.Find("Wheels - Bare").Find("Wheels - Bare L1").GetComponent<Renderer>().material = matMid;
                transform.Find("Wheels - Bare").Find("Wheels - Bare L2").GetComponent<Renderer>().material = matMid;
                transform.Find("Wheels - Bare").Find("Wheels - Bare L3").GetComponent<Renderer>().material = matMid;
                transform.Find("Wheels - Bare").Find("Wheels - Bare L4").GetComponent<Renderer>().material = matMid;
                transform.Find("Wheels - Bare").Find("Wheels - Bare L5").GetComponent<Renderer>().material = matMid;
                transform.Find("Wheels - Bare").Find("Wheels - Bare R1").GetComponent<Renderer>().material = matMid;
                transform.Find("Wheels - Bare").Find("Wheels - Bare R2").GetComponent<Renderer>().material = matMid;
                transform.Find("Wheels - Bare").Find("Wheels - Bare R3").GetComponent<Renderer>().material = matMid;
                transform.Find("Wheels - Bare").Find("Wheels - Bare R4").GetComponent<Renderer>().material = matMid;
                transform.Find("Wheels - Bare").Find("Wheels - Bare R5").GetComponent<Renderer>().material = matMid;
            }
            else
            {
                transform.Find("Wheels - Tracked").Find("Wheels - L1").GetComponent<Renderer>().material = matMid;
                transform.Find("Wheels - Tracked").Find("Wheels - L2").GetComponent<Renderer>().material = matMid;
                transform.Find("Wheels - Tracked").Find("Wheels - L3").GetComponent<Renderer>().material = matMid;
                transform.Find("Wheels - Tracked").Find("Wheels - L4").GetComponent<Renderer>().material = matMid;
                transform.Find("Wheels - Tracked").Find("Wheels - L5").GetComponent<Renderer>().material = matMid;
                transform.Find("Wheels - Tracked").Find("Wheels - LB").GetComponent<Renderer>().material = matMid;
                transform.Find("Wheels - Tracked").Find("Wheels - LF").GetComponent<Renderer>().material = matMid;
                transform.Find("Wheels - Tracked").Find("Wheels - R1").GetComponent<Renderer>().material = matMid;
                transform.Find("Wheels - Tracked").Find("Wheels - R2").GetComponent<Renderer>().material = matMid;
                transform.Find("Wheels - Tracked").Find("Wheels - R3").GetComponent<Renderer>().material = matMid;
                transform.Find("Wheels - Tracked").Find("Wheels - R4").GetComponent<Renderer>().material = matMid;
                transform.Find("Wheels - Tracked").Find("Wheels - R5").GetComponent<Renderer>().material = matMid;
                transform.Find("Wheels - Tracked").Find("Wheels - RB").GetComponent<Renderer>().material = matMid;
                transform.Find("Wheels - Tracked").Find("Wheels - RF").GetComponent<Renderer>().material = matMid;
                transform.Find("Wheels - Tracked").Find("Wheels - Tracks L").GetComponent<Renderer>().material = matDark;
                transform.Find("Wheels - Tracked").Find("Wheels - Tracks R").GetComponent<Renderer>().material = matDark;
            }
        }

        // Unlike the Tonk branch, this branch does not read the cached Initialization.
        if (name == "Tower")
        {
            //Base
            Material[] materials = GetComponent<Renderer>().materials;
            // Renderer.materials returns a copy of the array, so the edited array has to be
            // assigned back. The base needs at least two material slots: slot 0 takes mid and slot
            // 1 takes light.
            materials[0] = matMid;
            materials[1] = matLight;
            GetComponent<Renderer>().materials = materials;

            //Barrel
            transform.Find("Tower Barrel").GetComponent<Renderer>().material = matDark;

            //Cap
            transform.Find("Tower Cap").GetComponent<Renderer>().material = matDark;
        }
    }
}
