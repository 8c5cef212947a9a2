using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// A node of the scene tree: holds components and child objects. The root object holds the
    /// game; every other object finds it through its parents.
    /// </summary>
    public class GameObject
    {
        #region Declarations
        public string Name;
        public List<GameObject> Children;
        public List<FrameworkComponent> Components;

        private GameBase m_Game;
        #endregion

        #region Properties
        public GameObject Parent { get; private set; }

        /// <summary>
        /// Null while the object is not attached below the root object.
        /// </summary>
        public GameBase Game
        {
            get
            {
                if( m_Game != null || Parent == null )
                {
                    return m_Game;
                }

                return Parent.Game;
            }
        }
        #endregion

        #region Constructor
        public GameObject( string name )
        {
            Name = name;
            Children = new List<GameObject>( );
            Components = new List<FrameworkComponent>( );
        }

        public GameObject( string name, GameObject parent ) : this( name )
        {
            parent.Add( this );
        }

        /// <summary>
        /// Creates the root object, which holds the game.
        /// </summary>
        internal GameObject( string name, GameBase game ) : this( name )
        {
            m_Game = game;
        }
        #endregion

        #region Public Functions
        public void Add( GameObject child )
        {
            child.Parent = this;
            Children.Add( child );
        }

        public void Remove( GameObject child )
        {
            Children.Remove( child );
            child.Parent = null;
        }

        public void AddComponent( FrameworkComponent component )
        {
            component.Owner = this;
            Components.Add( component );
        }

        public void EmptyComponents( )
        {
            Components.Clear( );
        }

        /// <summary>
        /// Tears down the subtree: disposable components are disposed, and all components and
        /// children are let go.
        /// </summary>
        public void Dispose( )
        {
            for( int i = 0; i < Children.Count; i++ )
            {
                Children[i].Dispose( );
            }

            for( int i = 0; i < Components.Count; i++ )
            {
                IDisposable disposable = Components[i] as IDisposable;

                if( disposable != null )
                {
                    disposable.Dispose( );
                }
            }

            Children.Clear( );
            Components.Clear( );
        }

        public ContentManager GetContentManager( )
        {
            return Game.Content;
        }

        /// <summary>
        /// The component of exactly type T on this object, or null.
        /// </summary>
        public T Find<T>( ) where T : FrameworkComponent
        {
            for( int i = 0; i < Components.Count; i++ )
            {
                if( Components[i].GetType( ) == typeof( T ) )
                {
                    return (T)Components[i];
                }
            }

            return null;
        }

        /// <summary>
        /// The component of exactly type T on this object or on the nearest ancestor that has one.
        /// </summary>
        public T Nearest<T>( ) where T : FrameworkComponent
        {
            for( GameObject current = this; current != null; current = current.Parent )
            {
                T component = current.Find<T>( );

                if( component != null )
                {
                    return component;
                }
            }

            return null;
        }

        /// <summary>
        /// The pre-transform, when there is one, followed by the pose of the physics entity, when
        /// there is one.
        /// </summary>
        public void GetTransform( out Matrix transform )
        {
            transform = Matrix.Identity;

            PreTransformComponent preTransform = Find<PreTransformComponent>( );

            if( preTransform != null )
            {
                transform = preTransform.World;
            }

            EntityComponent entityComponent = Find<EntityComponent>( );

            if( entityComponent != null && entityComponent.Entity != null )
            {
                transform *= Matrix.CreateFromQuaternion( entityComponent.Entity.Orientation ) *
                    Matrix.CreateTranslation( entityComponent.Entity.Position );
            }
        }
        #endregion
    }
}
