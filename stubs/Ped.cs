// Stand-in of the game's script host: peds, their tasks, weapons and skins. A ped lives while its
// Health is above 0; its tasks are recorded, and a move task takes it to its target at the next
// world step.
using System;
using System.Collections.Generic;

namespace GTA
{
    public enum Weapon
    {
        Unarmed, Melee_Knife, Melee_BaseballBat, Melee_PoolCue, Handgun_Glock, Handgun_DesertEagle, SMG_Uzi, SMG_MP5,
        Shotgun_Baretta, Rifle_AK47, Rifle_M4, SniperRifle_M40A1, SniperRifle_Basic, Heavy_RocketLauncher,
        Thrown_Grenade, Thrown_Molotov, Misc_AnyWeapon
    }
    public enum ShootMode { BurstFire }
    public enum PedProp { Hat }
    public enum Bone { RightHand }
    public enum VehicleSeat { Driver, RightFront, LeftRear, RightRear }
    [Flags] public enum AnimationFlags { Unknown09 = 1 << 9, Unknown11 = 1 << 11, Unknown12 = 1 << 12 }

    public class Ped : HandleObject
    {
        internal Vector3 position;
        internal Vector3? moveTarget;
        readonly List<Weapon> damagedBy = new List<Weapon>();

        internal Ped(Model model, Vector3 position, RelationshipGroup group)
        {
            Model = model;
            this.position = position;
            RelationshipGroup = group;
            // PedType lists its kinds in the order of RelationshipGroup.
            PedType = (PedType)group;
            Weapons = new WeaponCollection();
            Task = new PedTasks(this);
            Skin = new Skin();
        }

        public Model Model { get; }
        public PedType PedType { get; }
        public RelationshipGroup RelationshipGroup { get; set; }
        public WeaponCollection Weapons { get; }
        public PedTasks Task { get; }
        public Skin Skin { get; }
        public Vehicle CurrentVehicle { get; internal set; }
        public int Health { get; set; } = 200;
        public int Armor { get; set; }
        public float SenseRange { get; set; }
        public int Accuracy { get; set; }
        public int Money { get; set; }
        internal int ShootRate { get; set; }
        public bool isRequiredForMission { get; set; }
        public bool BlockPermanentEvents { get; set; }
        public bool WillUseCarsInCombat { get; set; }
        public bool CanBeDraggedOutOfVehicle { get; set; }
        public bool CanBeShotInVehicle { get; internal set; }
        public bool isOnFire { get; set; }
        /// <summary>
        /// Nothing in this stub ever sets this, so it is always false, unlike the game, which
        /// reports true while the ped is climbing into a vehicle.
        /// </summary>
        public bool isGettingIntoAVehicle { get; }
        public Dictionary<RelationshipGroup, Relationship> Relationships { get; } = new Dictionary<RelationshipGroup, Relationship>();
        /// <summary>The groups that can't damage this ped.</summary>
        public List<RelationshipGroup> ImmuneTo { get; } = new List<RelationshipGroup>();

        public Vector3 Position
        {
            get { return CurrentVehicle != null ? CurrentVehicle.Position : position; }
            set { position = value; }
        }
        public bool isAlive => Health > 0;
        /// <summary>
        /// In this stub this is the same as isAlive, unlike the game, which also checks that the
        /// ped is not injured.
        /// </summary>
        public bool isAliveAndWell => isAlive;
        public bool isDead => !isAlive;
        public bool isShooting => Task.Name == "ShootAt";
        public bool isInCombat => Task.Name == "ShootAt" || Task.Name.StartsWith("FightAgainst");
        public bool isInVehicle() => CurrentVehicle != null;

        public void ChangeRelationship(RelationshipGroup group, Relationship relationship) => Relationships[group] = relationship;
        public void CantBeDamagedByRelationshipGroup(RelationshipGroup group, bool value)
        {
            ImmuneTo.Remove(group);
            if (value) ImmuneTo.Add(group);
        }

        /// <summary>Host-side: the ped is hurt by that weapon.</summary>
        public void Damage(int amount, Weapon weapon)
        {
            Health -= amount;
            damagedBy.Add(weapon);
        }

        public bool HasBeenDamagedBy(Weapon weapon) => weapon == Weapon.Misc_AnyWeapon ? damagedBy.Count > 0 : damagedBy.Contains(weapon);

        /// <summary>
        /// In this stub the offset is added along the world axes and the ped's heading is ignored,
        /// unlike the game, which turns the offset with the ped.
        /// </summary>
        public Vector3 GetOffsetPosition(Vector3 offset) => Position + offset;

        public Blip AttachBlip()
        {
            var blip = new Blip(this);
            World.blips.Add(blip);
            return blip;
        }

        /// <summary>Host-side: puts the ped on a seat of the vehicle at once.</summary>
        public void WarpIntoVehicle(Vehicle vehicle, VehicleSeat seat)
        {
            vehicle.seats[seat] = this;
            CurrentVehicle = vehicle;
        }

        internal void LeaveVehicle()
        {
            if (CurrentVehicle == null) return;
            // In this stub the ped is out of the vehicle at once, 2 units along X from it, unlike
            // the game, where getting out takes time.
            position = CurrentVehicle.Position + new Vector3(2f, 0f, 0f);
            foreach (var pair in new List<KeyValuePair<VehicleSeat, Ped>>(CurrentVehicle.seats))
                if (pair.Value == this) CurrentVehicle.seats.Remove(pair.Key);
            CurrentVehicle = null;
        }

        public void Delete()
        {
            LeaveVehicle();
            deleted = true;
            World.peds.Remove(this);
        }

        /// <summary>Lets the game clean the ped up; the stand-in never does.</summary>
        public void NoLongerNeeded() { }
    }

    /// <summary>A ped's tasks: the last one given is the ped's task.</summary>
    public class PedTasks
    {
        readonly Ped ped;

        internal PedTasks(Ped ped) { this.ped = ped; }

        public string Name { get; private set; } = "";
        public object Target { get; private set; }
        public bool AlwaysKeepTask { get; set; }

        void Give(string name, object target)
        {
            Name = name;
            Target = target;
            ped.moveTarget = null;
        }

        /// <summary>
        /// In this stub these tasks only record their name and target and make the ped do nothing,
        /// unlike the game, where the ped fights, shoots, turns, plays the animation or drives.
        /// </summary>
        public void FightAgainstHatedTargets(float radius, int duration = -1) => Give("FightAgainstHatedTargets", null);
        public void FightAgainst(Ped target, int duration) => Give("FightAgainst", target);
        public void ShootAt(Ped target, ShootMode mode, int duration) => Give("ShootAt", target);
        public void TurnTo(Ped target) => Give("TurnTo", target);
        public void PlayAnimation(AnimationSet set, string name, float blendInSpeed, AnimationFlags flags) => Give("PlayAnimation", name);
        public void CruiseWithVehicle(Vehicle vehicle, float speed, bool obeyTrafficLaws) => Give("CruiseWithVehicle", vehicle);

        public void RunTo(Vector3 position, bool orientation)
        {
            Give("RunTo", position);
            ped.moveTarget = position;
        }

        /// <summary>Drives the ped's vehicle to the position at that speed.</summary>
        public void DriveTo(Vector3 position, float speed, bool obeyTrafficLaws)
        {
            Give("DriveTo", position);
            // With no vehicle the task is only recorded here and nothing moves.
            if (ped.CurrentVehicle == null) return;
            ped.CurrentVehicle.Speed = speed;
            ped.CurrentVehicle.driveTarget = position;
        }

        public void LeaveVehicle() => LeaveVehicle(ped.CurrentVehicle, true);

        public void LeaveVehicle(Vehicle vehicle, bool closeDoor)
        {
            Give("LeaveVehicle", vehicle);
            if (ped.CurrentVehicle == vehicle) ped.LeaveVehicle();
        }
    }

    public class AnimationSet
    {
        /// <summary>
        /// In this stub the name is ignored and nothing is loaded, unlike the game, which uses the
        /// named animation set.
        /// </summary>
        public AnimationSet(string name) { }
    }

    /// <summary>One weapon of a ped's set.</summary>
    public class PedWeapon
    {
        readonly WeaponCollection set;

        internal PedWeapon(WeaponCollection set, Weapon type) { this.set = set; Type = type; }

        public Weapon Type { get; }

        /// <summary>Setting the ammo gives the ped the weapon and selects it.</summary>
        public int Ammo
        {
            get { int ammo; return set.ammo.TryGetValue(Type, out ammo) ? ammo : 0; }
            set { set.ammo[Type] = value; set.current = Type; }
        }

        public static implicit operator Weapon(PedWeapon weapon) => weapon.Type;
    }

    public class WeaponCollection
    {
        internal readonly Dictionary<Weapon, int> ammo = new Dictionary<Weapon, int>();
        internal Weapon current = Weapon.Unarmed;

        public PedWeapon this[Weapon type] => new PedWeapon(this, type);
        public PedWeapon Current => this[current];
        public PedWeapon Knife => this[Weapon.Melee_Knife];
        public PedWeapon BaseballBat => this[Weapon.Melee_BaseballBat];
        public PedWeapon Glock => this[Weapon.Handgun_Glock];
        public PedWeapon DesertEagle => this[Weapon.Handgun_DesertEagle];
        public PedWeapon Uzi => this[Weapon.SMG_Uzi];
        public PedWeapon MP5 => this[Weapon.SMG_MP5];
        public PedWeapon BarettaShotgun => this[Weapon.Shotgun_Baretta];
        public PedWeapon AssaultRifle_AK47 => this[Weapon.Rifle_AK47];
        public PedWeapon AssaultRifle_M4 => this[Weapon.Rifle_M4];
        public PedWeapon SniperRifle_M40A1 => this[Weapon.SniperRifle_M40A1];
        public PedWeapon AnySniperRifle => this[Weapon.SniperRifle_Basic];
        public PedWeapon RocketLauncher => this[Weapon.Heavy_RocketLauncher];
        public PedWeapon Grenades => this[Weapon.Thrown_Grenade];
        public PedWeapon MolotovCocktails => this[Weapon.Thrown_Molotov];

        public void RemoveAll()
        {
            ammo.Clear();
            current = Weapon.Unarmed;
        }

        /// <summary>Takes the weapon in hand if the ped has it.</summary>
        public void Select(Weapon type)
        {
            if (ammo.ContainsKey(type)) current = type;
        }
    }

    public class Skin
    {
        internal readonly Dictionary<PedProp, int> props = new Dictionary<PedProp, int>();

        public SkinComponents Component { get; } = new SkinComponents();
        public void SetPropIndex(PedProp prop, int index) => props[prop] = index;
    }

    public class SkinComponents
    {
        public PedComponent UpperBody { get; } = new PedComponent();
        public PedComponent LowerBody { get; } = new PedComponent();
        public PedComponent Hand { get; } = new PedComponent();
        public PedComponent Bags { get; } = new PedComponent();
    }

    public class PedComponent
    {
        public int ModelIndex { get; private set; }
        public int TextureIndex { get; private set; }
        /// <summary>Host-side: false for a model that has no other variant of this component, which ChangeIfValid then keeps.</summary>
        public bool Changeable { get; set; } = true;

        public void ChangeIfValid(int model, int texture)
        {
            if (!Changeable) return;
            ModelIndex = model;
            TextureIndex = texture;
        }
    }
}
