/*
 * Places a fixed gameplay camera straight above the origin and gives it view, inverse view and
 * projection matrices.
 */
using TalneTix.GameFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Microbial.GameObjects
{
    class GameplayCamera : GameObject
    {
        private CameraComponent m_Camera;

        public GameplayCamera(GameObject parent)
            : base("GameplayCamera", parent)
        {
            m_Camera = new CameraComponent();
            // The camera looks straight down, so Vector3.Up would be parallel to the view
            // direction; Forward is used to orient the image instead.
            m_Camera.View = Matrix.CreateLookAt(new Vector3(0, 23.5f, 0), Vector3.Zero, Vector3.Forward);
            m_Camera.ViewInverse = Matrix.Invert(m_Camera.View);
            m_Camera.Projection = Matrix.CreatePerspectiveFieldOfView(0.7853982f, 16f / 9f, 0.01f, 40f);
            AddComponent(m_Camera);
        }
    }
}
