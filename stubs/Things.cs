// Stand-in of the game's script host: vehicles, objects, blips and decision makers. A vehicle with
// a drive target and an object with a push reach them at the next world step.
using System.Collections.Generic;

namespace GTA
{
    public enum BlipColor { Green, Yellow }

    public class Vehicle : HandleObject
    {
        internal readonly Dictionary<VehicleSeat, Ped> seats = new Dictionary<VehicleSeat, Ped>();
        internal Vector3? driveTarget;

        internal Vehicle(Model model, Vector3 position) { Model = model; Position = position; }

        public Model Model { get; }
        public Vector3 Position { get; set; }
        public float Speed { get; set; }
        public int Health { get; set; } = 1000;
        public bool isAlive => Health > 0;
        public bool isRequiredForMission { get; set; }
        public bool SirenActive { get; set; }
        public bool AllowSirenWithoutDriver { get; set; }
        /// <summary>Bullet, fire, explosion, collision and melee proofs, as MakeProofTo set them.</summary>
        public bool[] Proofs { get; private set; } = new bool[5];

        public void MakeProofTo(bool bullets, bool fire, bool explosions, bool collisions, bool melee)
            => Proofs = new[] { bullets, fire, explosions, collisions, melee };

        public void PlaceOnNextStreetProperly() => Position = World.GetNextPositionOnStreet(Position);

        public Ped CreatePedOnSeat(VehicleSeat seat, Model model, RelationshipGroup group)
        {
            Ped ped = World.CreatePed(model, Position, group);
            ped?.WarpIntoVehicle(this, seat);
            return ped;
        }

        public Ped GetPedOnSeat(VehicleSeat seat)
        {
            Ped ped;
            return seats.TryGetValue(seat, out ped) ? ped : null;
        }

        /// <summary>Lets the game clean the vehicle up; the stand-in never does.</summary>
        public void NoLongerNeeded() { }
    }

    public class Object : HandleObject
    {
        internal Vector3 position;
        internal Vector3? push;
        internal bool recordsCollisions, collided;
        Ped attachedTo;
        Vector3 offset;

        internal Object(Model model, Vector3 position) { this.position = position; }

        public Vector3 Position => attachedTo != null ? attachedTo.Position + offset : position;
        public Vector3 Rotation { get; private set; }
        public bool isAttachedSomewhere => attachedTo != null;

        public void AttachToPed(Ped ped, Bone bone, Vector3 offset, Vector3 rotation)
        {
            attachedTo = ped;
            this.offset = offset;
            Rotation = rotation;
        }

        public void Detach()
        {
            position = Position;
            attachedTo = null;
        }

        /// <summary>Pushes the object: at the next step it moves by the force and lands on the ground.</summary>
        public void ApplyForce(Vector3 force, Vector3 rotation = default(Vector3)) => push = force;

        /// <summary>Lets the game clean the object up; the stand-in never does.</summary>
        public void NoLongerNeeded() { }
    }

    public class Blip
    {
        internal Blip(Ped ped) { AttachedPed = ped; }

        public Ped AttachedPed { get; }
        public BlipColor Color { get; set; }
        public bool Exists() => World.blips.Contains(this);
        public void Delete() => World.blips.Remove(this);
    }

    /// <summary>Combat behaviour for peds; the stand-in runs no AI, so it changes nothing. A disposed one can't be applied.</summary>
    public class DecisionMaker
    {
        bool disposed;

        public enum CombatTemplate { Standard, Cop, Assault }

        public static DecisionMaker LoadCombat(CombatTemplate template) => new DecisionMaker();

        public void ApplyTo(Ped ped)
        {
            if (disposed) throw new System.ObjectDisposedException(nameof(DecisionMaker));
        }

        public void Dispose() => disposed = true;
    }
}
