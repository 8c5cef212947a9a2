/*
 * Abstract base for entries in a Menu. Each item is parented under the menu's ItemRoot and keeps
 * the menu so subclasses can call back into it, for example to re-layout. Subclasses supply
 * position, size, showing and hiding, and transitions. Increment and Decrement do nothing unless
 * overridden by an adjustable item.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
namespace TalneTix.GameFramework
{
    public abstract class MenuItem : GameObject
    {
        public bool IsSelected;
        public System.Action OnClick;
        protected Menu m_Menu;
        public abstract Vector2 Position
        {
            get;
            set;
        }
        public abstract Vector2 Size
        {
            get;
        }
        public abstract void Hide();
        public abstract bool IsTransitionedOn();
        public abstract void Show();
        public abstract void TransitionOn();
        public abstract void TransitionOff();
        /// <summary>
        /// menu is dereferenced here to find the parent object, so it cannot be null.
        /// </summary>
        public MenuItem(Menu menu) : base("MenuItem", menu.ItemRoot)
        {
            this.m_Menu = menu;
        }
        public virtual void Increment()
        {
        }
        public virtual void Decrement()
        {
        }
    }
}
