// Stand-in for Unity's engine: cameras, render textures and blits (recorded, no pixels), bodies and
// the character controller (a plain ground plane and distance check), and the inspector attributes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Camera : Behaviour
{
    public float farClipPlane = 1000f;
    public DepthTextureMode depthTextureMode;
    public RenderTexture targetTexture;
}

public enum DepthTextureMode
{
    None, Depth,
}

public enum HideFlags
{
    None, HideAndDontSave,
}

public class Shader : Object
{
}

public class Material : Object
{
    private readonly Dictionary<string, object> values = new Dictionary<string, object>();

    /// <summary>
    /// The shader argument is ignored in this stub, unlike Unity, where it sets the material's
    /// shader.
    /// </summary>
    public Material(Shader shader)
    {
    }

    public void SetFloat(string name, float value) => values[name] = value;

    public void SetTexture(string name, RenderTexture value) => values[name] = value;

    public float GetFloat(string name) => (float)values[name];
}

public class RenderTexture : Object
{
    /// <summary>
    /// The depth argument is ignored here; in Unity it sets the depth buffer's bits.
    /// </summary>
    public RenderTexture(int width, int height, int depth)
    {
        this.width = width;
        this.height = height;
    }

    public int width { get; }
    public int height { get; }

    // Temporaries taken and not yet released.
    public static int inUse { get; private set; }

    public static RenderTexture GetTemporary(int width, int height)
    {
        inUse++;
        return new RenderTexture(width, height, 0);
    }

    /// <summary>
    /// Only the count drops; the texture is ignored, unlike Unity, which returns it to its pool.
    /// </summary>
    public static void ReleaseTemporary(RenderTexture temp) => inUse--;
}

public static class Graphics
{
    // What this frame was asked to draw.
    public static readonly List<Drawing> blits = new List<Drawing>();

    /// <summary>
    /// Only records the call; Unity renders source through the material's pass into dest.
    /// </summary>
    public static void Blit(RenderTexture source, RenderTexture dest, Material mat, int pass = -1) =>
        blits.Add(new Drawing(source, dest, mat, pass));
}

public record Drawing(RenderTexture source, RenderTexture destination, Material material, int pass);

public class Light : Behaviour
{
}

public class Animator : Behaviour
{
}

public class ParticleSystem : Component
{
    public bool isPlaying = true;

    public void Stop() => isPlaying = false;
}

public class Rigidbody : Component
{
    public Vector3 velocity;
    public bool isKinematic;
    public bool useGravity = true;
}

public class Collider : Component
{
    public Rigidbody attachedRigidbody => GetComponent<Rigidbody>();
}

public class CharacterController : Collider
{
    public bool isGrounded { get; private set; }

    // Moves by the motion, stops at the ground plane y = 0, and reports each collider within reach.
    public void Move(Vector3 motion)
    {
        Vector3 p = transform.position + motion;
        isGrounded = p.y <= 0f;
        if (isGrounded)
        {
            p.y = 0f;
        }
        transform.position = p;
        foreach (Collider c in Engine.Components<Collider>(true).Where(c => c != this && Vector3.Distance(p, c.transform.position) < 1f))
        {
            gameObject.Send("OnControllerColliderHit", new ControllerColliderHit(c, motion.normalized));
        }
    }
}

public class ControllerColliderHit
{
    internal ControllerColliderHit(Collider collider, Vector3 moveDirection)
    {
        this.collider = collider;
        this.moveDirection = moveDirection;
    }

    public Collider collider { get; }
    public Vector3 moveDirection { get; }
}

public class CanvasGroup : Behaviour
{
    public float alpha = 1f;
    public bool interactable = true;
    public bool blocksRaycasts = true;
}

[AttributeUsage(AttributeTargets.Field)]
public class SerializeField : Attribute
{
}

[AttributeUsage(AttributeTargets.Field)]
public class HideInInspector : Attribute
{
}

[AttributeUsage(AttributeTargets.Field)]
public class SpaceAttribute : Attribute
{
    public SpaceAttribute(float height)
    {
    }
}

[AttributeUsage(AttributeTargets.Field)]
public class RangeAttribute : Attribute
{
    public RangeAttribute(float min, float max)
    {
    }
}

[AttributeUsage(AttributeTargets.Class)]
public class RequireComponent : Attribute
{
    public RequireComponent(Type requiredComponent)
    {
    }
}
