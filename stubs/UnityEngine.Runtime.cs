// Stand-in for the Unity engine, not Unity itself: time, saved preferences, the log, the screen, the
// camera, canvases, sprites, sound, the device, and plain 2D physics with a flat ground at y = 0.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public static class Time {
    public static float time, deltaTime, unscaledDeltaTime, timeScale = 1;
    public static int frameCount;
}

/// <summary>Kept in memory for the run.</summary>
public static class PlayerPrefs {
    private static readonly Dictionary<string, object> Values = new Dictionary<string, object>();

    private static T Get<T>(string key, T defaultValue) => Values.TryGetValue(key, out object value) ? (T)value : defaultValue;

    public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
    public static float GetFloat(string key, float defaultValue = 0) => Get(key, defaultValue);
    public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
    public static void SetInt(string key, int value) => Values[key] = value;
    public static void SetFloat(string key, float value) => Values[key] = value;
    public static void SetString(string key, string value) => Values[key] = value;
    public static void DeleteAll() => Values.Clear();
}

public static class Debug {
    public static void Log(object message) => Console.WriteLine(message);
}

public static class Screen {
    public static int width = 1080;
}

/// <summary>Counts the vibrations, since there is no device.</summary>
public static class Handheld {
    public static int vibrations;

    public static void Vibrate() => vibrations++;
}

public class Camera : Behaviour {
    public float orthographicSize = 5;
    public Color backgroundColor;

    public static Camera main => Object.FindObjectOfType<Camera>();
}

/// <summary>Keeps the last trigger in place of playing an animation.</summary>
public class Animator : Behaviour {
    public string trigger;

    public void SetTrigger(string name) => trigger = name;
    public void Rebind() => trigger = null;
}

public class Canvas : Behaviour {
}

public class CanvasGroup : Behaviour {
    public float alpha = 1;
}

public class Sprite : Object {
}

public struct Bounds {
    public Vector3 size;
}

/// <summary>A sprite of one unit, scaled by its transform.</summary>
public class SpriteRenderer : Behaviour {
    public Sprite sprite;
    public Color color = new Color(1, 1, 1);
    public int sortingOrder;

    public Bounds bounds => new Bounds { size = transform.localScale };
}

public class AudioClip : Object {
}

/// <summary>Lists what it played, since there is no speaker.</summary>
public class AudioSource : Behaviour {
    public float volume = 1;
    public readonly List<(AudioClip clip, float volume)> played = new List<(AudioClip, float)>();

    public void PlayOneShot(AudioClip clip, float volumeScale) => played.Add((clip, volumeScale));
}

public enum ForceMode2D { Force, Impulse }

public class PhysicsMaterial2D : Object {
    public float bounciness, friction;
}

public class Collision2D {
    public Vector2 relativeVelocity;
}

public struct RaycastHit2D {
    public Vector2 point;
}

public static class LayerMask {
    public static int GetMask(params string[] layerNames) => ~0;
}

public static class Physics2D {
    public const float Gravity = -9.81f;

    /// <summary>The flat ground is the only collider, so a ray cast down hits it below the origin.</summary>
    public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) =>
        new RaycastHit2D { point = new Vector2(origin.x, 0) };
}

/// <summary>A body of unit mass and inertia, moved each frame; it bounces on the ground at y = 0.</summary>
public class Rigidbody2D : Component {
    public Vector2 velocity;
    public float angularVelocity, drag, angularDrag = 0.05f, gravityScale = 1;
    public bool isKinematic, simulated = true;
    public PhysicsMaterial2D sharedMaterial;
    private bool _resting;

    public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) =>
        velocity += force * (mode == ForceMode2D.Impulse ? 1 : Time.deltaTime);

    public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force) =>
        angularVelocity += torque * Mathf.Rad2Deg * (mode == ForceMode2D.Impulse ? 1 : Time.deltaTime);

    internal void Step(float dt) {
        if (!simulated || isKinematic) {
            return;
        }
        velocity = (velocity + new Vector2(0, Physics2D.Gravity * gravityScale * dt)) * (1 / (1 + drag * dt));
        angularVelocity /= 1 + angularDrag * dt;
        transform.position += (Vector3)(velocity * dt);
        transform.Rotate(0, 0, angularVelocity * dt);
        Vector3 position = transform.position;
        if (position.y > 0) {
            _resting = false;
            return;
        }
        transform.position = new Vector3(position.x, 0, position.z);
        Vector2 impact = velocity;
        float friction = (sharedMaterial?.friction ?? 0) * -Physics2D.Gravity * gravityScale * dt;
        velocity.x = Math.Sign(velocity.x) * Math.Max(0, Math.Abs(velocity.x) - friction);
        velocity.y = -velocity.y * (sharedMaterial?.bounciness ?? 0);
        // A bounce too small to leave the ground becomes rest, and contact begins only once.
        if (velocity.y < 1) {
            velocity.y = 0;
        }
        if (!_resting) {
            gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { relativeVelocity = impact });
        }
        _resting = velocity.y == 0;
    }
}
