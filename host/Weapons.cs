// The weapons: Resources "Weapons" (three per tree for trees 1 to 6, "NAME [T-K-2]", and the Custom Weapon) and
// "AIWeapons" (the tower shell), projectile prefabs whose settings between them use each of WeaponBasic's behaviours.
using System;
using System.Collections.Generic;
using UnityEngine;
using static Host.Scenes;

namespace Host
{
    /// <summary>
    /// Builds every shell prefab through Make and hands the whole set back from Load, the shrapnel
    /// included.
    /// </summary>
    static class Weapons
    {
        /// <summary>
        /// Every object Make has built, in the order built, including ones with no Resources
        /// folder. Load returns this same list.
        /// </summary>
        static readonly List<GameObject> built = new List<GameObject>();

        // Builds and registers the weapons; returns them, and the shrapnel they split into, to be made assets
        public static List<GameObject> Load()
        {
            // Shells fired or split together don't hit each other, as the project's layer collision matrix has it
            Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Ignore Raycast"), LayerMask.NameToLayer("Ignore Raycast"));
            // The shrapnel is built first because Cluster and Mortar both take this one list as
            // their split objects. Its folder is null, so it is collected but not registered. A
            // spread of 30 lets Split tilt each shard by a random angle between -30 and 30 degrees
            // on each axis.
            var shards = new List<GameObject> { Make(null, "Shrapnel", "Shrapnel", "A shard of a bigger shell.", 10, 5, 2, 20, 0, 0, w => w.spread = 30) };
            // Within a tree the tier 1 name sorts first (WeaponTree orders by name); by weaponName "Acid" comes before "Custom Weapon"
            Make("Weapons", "Bouncer [1-1-2]", "Bouncer", "Bounces twice before it bursts, harder each time.", 30, 10, 3, 80, 0, 0, w =>
            {
                // On the first two hits Explode spends a bounce and adds 10 damage instead of
                // exploding: 30 becomes 40, then 50. Once bounceNumber reaches 0, onHitBounce is
                // cleared, so the third hit explodes for 50 plus the random extra.
                w.onHitBounce = true;
                w.bounceNumber = 2;
                w.bounceDamageBoost = 10;
                // A high bounciness on the collider's physic material makes the shell rebound
                // rather than stop when it spends a bounce.
                w.GetComponent<MeshCollider>().material.bounciness = 0.8f;
            });
            Make("Weapons", "Cluster [1-2-2]", "Cluster", "Bursts into six shards.", 40, 10, 4, 70, 150, 0, w =>
            {
                // onExplodeSplit makes Start set waitSplit, so ExplosionDelay holds the destroy
                // until Split has fired the six shards and cleared it.
                w.onExplodeSplit = true;
                w.splitNumber = 6;
                w.splitObjects = shards;
            });
            // FixedUpdate pushes up with (1 - 0.4) * 9.81 = 5.886, which leaves 0.4 of normal
            // gravity pulling the shell down.
            Make("Weapons", "Lobber [2-1-2]", "Lobber", "A light shell that floats far.", 50, 20, 5, 50, 0, 0, w => w.gravityModifier = 0.4f);
            Make("Weapons", "Mortar [2-2-2]", "Mortar", "At the top of its arc it rains five shards.", 60, 20, 6, 60, 200, 5, w =>
            {
                // Once the shell's height drops below the last step's height, apexShoot fires five
                // shards from the list and destroys the shell.
                w.onApex = true;
                w.apexShoot = true;
                w.apexShootSplitCount = 5;
                w.apexShootSplitObjects = shards;
            });
            Make("Weapons", "Seeker [3-1-2]", "Seeker", "Turns toward the nearest enemy tank.", 35, 10, 3, 60, 0, 0, w =>
            {
                // Every physics step, tracking picks the nearest living tank of the other side
                // within 100 and turns the shell toward it. A positive accelerates adds an impulse
                // of 4 along the shell's facing on each of those steps.
                w.tracking = true;
                w.trackingRange = 100;
                w.trackingRotateSpeed = 90;
                w.accelerates = 4;
            });
            Make("Weapons", "Steerer [3-2-2]", "Steerer", "Follows the aim and speeds up.", 45, 10, 4, 40, 250, 0, w =>
            {
                // guided turns the shell each step toward the point under the mouse, as seen by
                // the firing tank's aim camera.
                w.guided = true;
                w.guidedRotateSpeed = 90;
                w.accelerates = 0.5f;
            });
            Make("Weapons", "Sticky [4-1-2]", "Sticky", "Sticks where it hits and goes off two seconds later.", 40, 10, 4, 70, 0, 0, w =>
            {
                // With one bounce, the first hit spends the bounce instead of exploding. The shell
                // then sticks, and only sticking starts the 2 second timer. Start skips its own
                // timer because startLifeTimeOnStick is set. When the timer runs out it clears the
                // bounces and explodes.
                w.onHitStick = true;
                w.startLifeTimeOnStick = true;
                w.lifeTime = 2;
                w.onHitBounce = true;
                w.bounceNumber = 1;
            });
            Make("Weapons", "Timer [4-2-2]", "Timer", "Goes off near a target or after three seconds.", 70, 10, 7, 60, 300, 10, w =>
            {
                // No start-on-hit flag is set, so Start begins the 3 second timer at once.
                // Meanwhile proximityExplode scans a sphere the size of the blast on every physics
                // step.
                w.lifeTime = 3;
                w.proximityExplode = true;
            });
            Make("Weapons", "Acid [5-1-2]", "Acid", "Burns for four more hits.", 20, 5, 3, 80, 0, 0, w =>
            {
                // Each target the blast damages gets a DamageOverTimeTracker carrying these four
                // values, besides the direct damage.
                w.damageOverTime = true;
                w.DOTHits = 4;
                w.DOTDamage = 5;
                w.DOTRange = 4;
                w.DOTDelay = 1;
            });
            Make("Weapons", "Blinder [5-2-2]", "Blinder", "Blinds what it hits and shocks two tanks nearby.", 30, 10, 5, 80, 200, 0, w =>
            {
                // When the blast reaches a target, hitsNearby also shocks tanks of the other side
                // within 15. Each newly damaged one counts down nearbyLimit, so at most two are
                // shocked. Shocked tanks get the debuff too.
                w.inflictDebuff = true;
                w.debuff = GameControl.Debuffs.Blindness;
                w.debuffStrength = 0.5f;
                w.debuffDuration = 5;
                w.hitsNearby = true;
                w.nearbyDistance = 15;
                w.nearbyLimit = 2;
            });
            Make("Weapons", "Warper [6-1-2]", "Warper", "Throws what it hits somewhere nearby.", 30, 10, 4, 80, 0, 0, w =>
            {
                // Each target hit is moved by a random offset between -6 and 6 on each axis.
                w.teleportHit = true;
                w.teleportDistance = 6;
            });
            Make("Weapons", "Zapper [6-2-2]", "Zapper", "Passes through the ground and strikes what is above or below it.", 50, 10, 3, 90, 350, 15, w =>
            {
                // Every step, rays straight down and up look for an enemy. Once one is found, the
                // shell is stopped and sent off with an impulse of 60 along its negative up axis.
                // This happens only once. ignoresGround turns off collisions with the terrain in
                // Start.
                w.hitWithoutYAxis = true;
                w.hitWithoutYSpeed = 60;
                w.ignoresGround = true;
            });
            // These shells set nothing special; they differ only in damage, spread of damage,
            // blast size, speed and what they cost to unlock.
            Make("Weapons", "Wrecker [1-3-2]", "Wrecker", "A heavy shell with a wide blast.", 80, 20, 8, 60, 400, 10, w => { });
            Make("Weapons", "Whistler [2-3-2]", "Whistler", "A fast shell that flies flat and far.", 60, 10, 4, 150, 450, 10, w => { });
            Make("Weapons", "Wasp [3-3-2]", "Wasp", "A quick light shell.", 40, 20, 3, 120, 500, 5, w => { });
            Make("Weapons", "Wick [4-3-2]", "Wick", "A slow shell with a big blast.", 90, 10, 9, 40, 550, 15, w => { });
            Make("Weapons", "Wither [5-3-2]", "Wither", "A shell that hits hard for its size.", 70, 30, 3, 80, 450, 5, w => { });
            Make("Weapons", "Zenith [6-3-2]", "Zenith", "The heaviest shell of all.", 120, 20, 6, 70, 600, 20, w => { });
            // When this is the firing tank's selected weapon, Start replaces nearly every setting
            // here with the tank's CustomWeaponCreation values.
            Make("Weapons", "Custom Weapon", "Custom Weapon", "Made in the Firing Range's pause menu.", 10, 0, 1, 100, 0, 0, w => { });
            // Registered under AIWeapons rather than Weapons, with the same plain settings as the
            // tree shells above.
            Make("AIWeapons", "Tower Shell", "Tower Shell", "A tower's shell.", 25, 10, 3, 70, 0, 0, w => { });
            return built;
        }

        /// <summary>
        /// Arguments after description follow WeaponBasic's fields in order: damage, damageRange,
        /// explosionSize, speed, xpRequired, sinesRequired. special sets the behaviour flags.
        /// </summary>
        static GameObject Make(string folder, string name, string weaponName, string description, int damage, int damageRange, float explosionSize,
            float speed, int xpRequired, int sinesRequired, Action<WeaponBasic> special)
        {
            GameObject projectile = Child(null, name, typeof(MeshRenderer), typeof(MeshCollider), typeof(Rigidbody), typeof(WeaponBasic));
            projectile.layer = LayerMask.NameToLayer("Ignore Raycast"); // not hit by the aim's rays, nor by each other (Load)
            // Start records this 0.3 scale as finalScale and shrinks the shell to a tenth of it.
            // FixedUpdate then grows it back.
            projectile.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
            WeaponBasic weapon = projectile.GetComponent<WeaponBasic>();
            weapon.weaponName = weaponName;
            weapon.description = description;
            weapon.damage = damage;
            weapon.damageRange = damageRange;
            weapon.explosionSize = explosionSize;
            weapon.speed = speed;
            weapon.xpRequired = xpRequired;
            weapon.sinesRequired = sinesRequired;
            weapon.image = Prefabs.Blank;
            weapon.explosionColor = Prefabs.Mat("Explosion");
            // special runs after the shared fields, so its values override them, as Sticky does
            // with lifeTime.
            special(weapon);
            // A null folder leaves the object out of Resources; it is only returned through built.
            if (folder != null)
            {
                Resources.Register(folder, projectile);
            }
            built.Add(projectile);
            return projectile;
        }
    }
}
