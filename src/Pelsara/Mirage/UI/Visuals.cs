/*
 * Base for display components: Initialize sets the initialized flag, and the generic form also
 * stores a typed target, sealing the parameterless Initialize so subclasses extend the typed one.
 */
using UnityEngine;

namespace Pelsara.Mirage.UI
{
  public abstract class Visuals : MonoBehaviour
  {
    protected bool initialized;

    public abstract void Display ();
    
    public virtual void Initialize ()
    {
      initialized = true;
    }
  }

  public abstract class Visuals<T> : Visuals
  {
    protected T target;

    public sealed override void Initialize ()
    {
      base.Initialize ();
    }

    public virtual void Initialize (T target)
    {
      Initialize ();
      this.target = target;
    }
  }
}
