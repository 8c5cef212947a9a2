/*
 * Adds a static collision mesh, built from the part's Vertices and Indices, to the nearest physics
 * space; it adds no rendering components.
 */
using BEPUphysics.Collidables;
using Microsoft.Xna.Framework;
using TalneTix.GameFramework;

namespace Microbial.GameObjects {
	class SceneryMesh : GameObject {
		public SceneryMesh(PartSettings partSettings, GameObject parent)
			: base("SceneryMesh", parent) {
			StaticMesh mesh = new StaticMesh(partSettings.Vertices, partSettings.Indices);
			Nearest<PhysicsSpaceComponent>().Space.Add(mesh);
		}
	}
}
