// Stand-in for the engine's renderers, particle systems and physics parts. Nothing is drawn or
// simulated: they keep the materials, colours and switches that the game sets, a renderer hands out
// its own copy of a material as the engine does, and with no meshes their bounds have no size.
using System.Linq;

namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField] Material[] slots = new Material[0];
		bool[] ownCopy = new bool[0];

		public bool enabled = true;

		public Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}

		public Material sharedMaterial
		{
			get { return slots.Length > 0 ? slots[0] : null; }
			set { sharedMaterials = new[] { value }.Concat(slots.Skip(1)).ToArray(); }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])slots.Clone(); }
			set
			{
				slots = (Material[])value.Clone();
				ownCopy = new bool[slots.Length];
			}
		}

		// Asking for the material gives this renderer its own copy of the shared one.
		public Material material
		{
			get
			{
				if (slots.Length == 0)
				{
					sharedMaterial = null;
				}
				return materials[0];
			}
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				if (ownCopy.Length != slots.Length)
				{
					ownCopy = new bool[slots.Length];
				}
				// A copy made by Instantiate shares the array, so it is replaced, not written into.
				slots = (Material[])slots.Clone();
				for (int i = 0; i < slots.Length; i++)
				{
					if (!ownCopy[i])
					{
						Material shared = slots[i];
						slots[i] = shared != null ? new Material(shared) : new Material((Shader)null);
						slots[i].name = (shared != null ? shared.name : "Default-Material") + " (Instance)";
						ownCopy[i] = true;
					}
				}
				return (Material[])slots.Clone();
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public class TrailRenderer : Renderer
	{
		public Color startColor = Color.white;
		public Color endColor = Color.white;
	}

	public sealed class ParticleSystem : Component
	{
		public struct MainModule
		{
			readonly ParticleSystem system;

			internal MainModule(ParticleSystem system)
			{
				this.system = system;
			}

			public Color startColor
			{
				get { return system.color; }
				set { system.color = value; }
			}
		}

		Color color = Color.white;
		bool playing = true;
		float simulated;

		public MainModule main
		{
			get { return new MainModule(this); }
		}

		public bool isPlaying
		{
			get { return playing; }
		}

		// Seconds of the effect run so far.
		public float time
		{
			get { return simulated; }
		}

		// Runs the effect on by t seconds and leaves it paused there, as the engine does.
		public void Simulate(float t, bool withChildren = true, bool restart = true)
		{
			foreach (ParticleSystem ps in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this })
			{
				ps.simulated = (restart ? 0f : ps.simulated) + t;
				ps.playing = false;
			}
		}

		public void Stop(bool withChildren = true)
		{
			foreach (ParticleSystem ps in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this })
			{
				ps.playing = false;
			}
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;

		public Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}
	}

	public class Rigidbody : Component
	{
		public bool freezeRotation;
	}

	// Cloth is not simulated, so there is no motion to clear.
	public class Cloth : Component
	{
		public bool enabled = true;

		public void ClearTransformMotion()
		{
		}
	}
}
