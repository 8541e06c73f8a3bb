// Stand-in for the Unity engine (UnityEngine): values, time, settings, sound, animation and a plain
// 2D body, with only what src/ calls and what a host needs to drive it. It is not the engine: there
// is no gravity and no contact solving; the host sends contacts as messages.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public struct Vector2 {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public float magnitude => MathF.Sqrt(x * x + y * y);
        public Vector2 normalized => magnitude > 0 ? this * (1 / magnitude) : this;
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public override string ToString() => $"({x:0.00}, {y:0.00})";
    }

    public struct Vector3 {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
    }

    public struct Color {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public static class Mathf {
        // A critically damped spring towards target that arrives in about smoothTime.
        public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime) {
            // Unlike Unity's SmoothDamp, this one has no maxSpeed parameter or clamp, uses the
            // exact exponential instead of Unity's approximation and has no guard against
            // overshooting the target.
            float omega = 2f / MathF.Max(0.0001f, smoothTime), change = current - target;
            float drift = (currentVelocity + omega * change) * Time.deltaTime, decay = MathF.Exp(-omega * Time.deltaTime);
            currentVelocity = (currentVelocity - omega * drift) * decay;
            return target + (change + drift) * decay;
        }
    }

    // Scaled game time; deltaTime is fixedDeltaTime during FixedUpdate.
    public static class Time {
        public static float time, deltaTime, fixedDeltaTime = 0.02f, timeScale = 1;
        public static int frameCount;
    }

    public static class Debug {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application {
        public static bool quitRequested;
        public static void Quit() => quitRequested = true;
    }

    // Kept in memory for the process.
    public static class PlayerPrefs {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void SetFloat(string key, float value) => values[key] = value;
        public static float GetFloat(string key) => values.TryGetValue(key, out var v) && v is float f ? f : 0;
        public static void SetInt(string key, int value) => values[key] = value;
        public static int GetInt(string key) => values.TryGetValue(key, out var v) && v is int i ? i : 0;
        public static void DeleteAll() => values.Clear();
    }

    public class Animator : Behaviour {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        /// <summary>
        /// Any name is stored and read back here; Unity's Animator warns and stores nothing for a
        /// parameter its controller does not define.
        /// </summary>
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.GetValueOrDefault(name);
    }

    public class AudioSource : Behaviour {
        public float volume = 1;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Play and Stop only flip isPlaying; no clip is played, so it never ends on its own as in
        /// Unity.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public enum ForceMode2D { Force }

    public enum RigidbodyConstraints2D { None, FreezePositionX }

    public class Rigidbody2D : Component {
        public Vector2 velocity;
        public float rotation, mass = 1, inertia = 1;
        public RigidbodyConstraints2D constraints;
        Vector2 force;
        float torque, angularVelocity;

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) => this.force += force;
        public void AddTorque(float torque) => this.torque += torque;

        // Integrates the forces and torques of this step; FreezePositionX holds x still.
        internal void Step(float dt) {
            velocity += force * (dt / mass);
            angularVelocity += torque * dt / inertia;
            force = default;
            torque = 0;
            if (constraints == RigidbodyConstraints2D.FreezePositionX) velocity.x = 0;
            transform.position += (Vector3)(velocity * dt);
            rotation += angularVelocity * dt;
        }
    }

    public struct JointMotor2D {
        public float motorSpeed, maxMotorTorque;
    }

    public class WheelJoint2D : Behaviour {
        public bool useMotor;
        public JointMotor2D motor;
    }

    public class Collider2D : Behaviour { }

    public class Collision2D {
        public GameObject gameObject;
    }
}
