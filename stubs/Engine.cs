// A stand-in for the Unity engine, not a rebuild: objects, components, the loop, physics and the
// animator, with only the members that the scripts, the example and the tests call. There is no
// renderer, no scene loading, no collision response and no animation clip but the one in Animator.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class SerializeField : Attribute { }

    public enum Space { Self }

    public static class Time
    {
        public const float deltaTime = 0.02f;
        public const float fixedDeltaTime = 0.02f;

        public static float time { get; internal set; }
    }

    public static class Debug
    {
        /// <summary>
        /// Draws nothing: there is no renderer here.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
    }

    public class Object
    {
        internal static readonly List<Component> live = new List<Component>();
        internal static readonly List<Object> doomed = new List<Object>();

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return live.OfType<T>().ToArray(); }

        /// <summary>
        /// Takes effect at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj) { doomed.Add(obj); }

        /// <summary>
        /// No scene loads happen here, so there is nothing to keep the object from.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();

        public GameObject(string name) { transform = new Transform { gameObject = this }; }

        public Transform transform { get; }

        /// <summary>
        /// Registers the component, so that FindObjectsOfType finds it, then runs its Awake at once.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            live.Add(component);
            (component as MonoBehaviour)?.Send("Awake");
            return component;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        internal void SendMessage(string message, params object[] args)
        {
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>())
            {
                behaviour.Send(message, args);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>
        /// The engine calls its messages by name on private methods; a behaviour without one is skipped.
        /// </summary>
        internal void Send(string message, params object[] args)
        {
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } }
        public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            rotation = rotation * Quaternion.AngleAxis(angle, axis);
        }

        /// <summary>
        /// There is no scale here.
        /// </summary>
        public Vector3 InverseTransformPoint(Vector3 position) { return Quaternion.Inverse(rotation) * (position - this.position); }
    }

    /// <summary>
    /// The engine's loop, which is not public API: the example and the tests call it.
    /// </summary>
    public static class EngineLoop
    {
        /// <summary>
        /// Runs one frame of Time.deltaTime, in the engine's order.
        /// </summary>
        public static void Frame()
        {
            Time.time += Time.deltaTime;
            foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>().Where(b => !b.started))
            {
                behaviour.started = true;
                behaviour.Send("Start");
            }
            Send("FixedUpdate");
            // Collisions are not resolved: bodies only move.
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
            {
                if (body.useGravity)
                {
                    body.velocity += Physics.gravity * Time.fixedDeltaTime;
                }
                body.transform.position += body.velocity * Time.fixedDeltaTime;
            }
            Send("Update");
            foreach (Animator animator in Object.FindObjectsOfType<Animator>().Where(a => !a.stopped))
            {
                animator.Update(Time.deltaTime);
            }
            foreach (Object obj in Object.doomed)
            {
                Object.live.RemoveAll(c => c == obj || c.gameObject == obj);
            }
            Object.doomed.Clear();
        }

        /// <summary>
        /// Unloads every object, for a new scene.
        /// </summary>
        public static void Clear()
        {
            Object.live.Clear();
            Object.doomed.Clear();
        }

        private static void Send(string message)
        {
            foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
            {
                behaviour.Send(message);
            }
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
    }

    public static class Physics
    {
        public static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);

        /// <summary>
        /// The nearest hit within maxDistance on any live BoxCollider. A ray that starts inside a
        /// collider does not hit it. Other colliders are not tested.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit { distance = float.PositiveInfinity };
            direction = direction.normalized;
            foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>())
            {
                Quaternion toLocal = Quaternion.Inverse(box.transform.rotation);
                Vector3 o = box.transform.InverseTransformPoint(origin) - box.center;
                Vector3 d = toLocal * direction;
                Vector3 half = box.size / 2f;
                float near = float.NegativeInfinity;
                float far = float.PositiveInfinity;
                if (Slab(o.x, d.x, half.x, ref near, ref far) && Slab(o.y, d.y, half.y, ref near, ref far)
                    && Slab(o.z, d.z, half.z, ref near, ref far) && near >= 0 && near <= maxDistance && near < hitInfo.distance)
                {
                    hitInfo = new RaycastHit { point = origin + direction * near, distance = near };
                }
            }
            return hitInfo.distance <= maxDistance;
        }

        private static bool Slab(float origin, float direction, float half, ref float near, ref float far)
        {
            if (Mathf.Abs(direction) < 1e-6f)
            {
                return Mathf.Abs(origin) <= half;
            }
            float t1 = (-half - origin) / direction;
            float t2 = (half - origin) / direction;
            near = Math.Max(near, Math.Min(t1, t2));
            far = Math.Min(far, Math.Max(t1, t2));
            return near <= far;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool useGravity = true;
        public bool freezeRotation;
    }

    public class BoxCollider : Component
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);
    }

    /// <summary>
    /// Rays do not test it.
    /// </summary>
    public class CapsuleCollider : Component
    {
        public Vector3 center;
        public float radius;
        public float height;
    }

    public enum AvatarIKGoal { LeftFoot, RightFoot }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly HashSet<string> triggers = new HashSet<string>();
        // The stand-in's controller has a base layer and one more.
        private readonly float[] layerWeights = { 1f, 0f };
        private readonly Vector3[] ikPositions = new Vector3[2];
        private readonly float[] ikWeights = new float[2];

        internal bool stopped;

        public Vector3 deltaPosition { get; private set; }
        public Quaternion deltaRotation { get { return Quaternion.identity; } }

        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { return floats.GetValueOrDefault(name); }
        public void SetTrigger(string name) { triggers.Add(name); }
        public void ResetTrigger(string name) { triggers.Remove(name); }
        public bool GetBool(string name) { return triggers.Contains(name); }
        public float GetLayerWeight(int layerIndex) { return layerWeights[layerIndex]; }
        public void SetLayerWeight(int layerIndex, float weight) { layerWeights[layerIndex] = weight; }
        public Vector3 GetIKPosition(AvatarIKGoal goal) { return ikPositions[(int)goal]; }
        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { ikPositions[(int)goal] = goalPosition; }
        public float GetIKPositionWeight(AvatarIKGoal goal) { return ikWeights[(int)goal]; }
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) { ikWeights[(int)goal] = value; }

        /// <summary>
        /// The loop no longer updates it; Update still runs when called.
        /// </summary>
        public void Stop() { stopped = true; }

        /// <summary>
        /// The stand-in's one clip: root motion of 1 m/s along forward at "forward" 1, then the feet's
        /// IK goals at the pose's ankles where OnAnimatorMove left the transform, then OnAnimatorIK.
        /// </summary>
        public void Update(float deltaTime)
        {
            deltaPosition = transform.forward * GetFloat("forward") * deltaTime;
            gameObject.SendMessage("OnAnimatorMove");
            SetAnkle(AvatarIKGoal.LeftFoot, new Vector3(-0.1f, 0.1f, 0));
            SetAnkle(AvatarIKGoal.RightFoot, new Vector3(0.1f, 0.1f, 0));
            gameObject.SendMessage("OnAnimatorIK", 0);
        }

        private void SetAnkle(AvatarIKGoal goal, Vector3 local)
        {
            SetIKPosition(goal, transform.position + transform.rotation * local);
            SetIKPositionWeight(goal, 0f);
        }
    }
}
