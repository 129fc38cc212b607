/*
 * Forwards every Unity physics callback on its object to one of four serialized UnityEvents: 2D
 * and 3D, trigger and collision, enter, stay and exit. Each call adds a CollisionOverlapType that
 * tells which phase it is. Listeners wired in the inspector can then react to contacts on this
 * collider without sitting on the same object. Each handler invokes its event only if the field is
 * not null.
 */
using UnityEngine;
using UnityEngine.Events;

public class CollisionEventRelay : MonoBehaviour
{
    /// <summary>
    /// Concrete non-generic subclasses let Unity's serializer store these events and show them in
    /// the inspector.
    /// </summary>
    [System.Serializable]
    public class CollisionEvent2D : UnityEvent<Collision2D, CollisionOverlapType> { }
    [System.Serializable]
    public class CollisionEvent : UnityEvent<Collision, CollisionOverlapType> { }

    [System.Serializable]
    public class TriggerEvent2D : UnityEvent<Collider2D, CollisionOverlapType> { }
    [System.Serializable]
    public class TriggerEvent : UnityEvent<Collider, CollisionOverlapType> { }


    /// <summary>
    /// One event per callback family; its listeners receive all three phases and must check the
    /// type argument.
    /// </summary>
    [SerializeField]
    private TriggerEvent2D trigger2DEventRelay = null;

    [SerializeField]
    private TriggerEvent triggerEventRelay = null;

    [SerializeField]
    private CollisionEvent2D collision2DEventRelay = null;

    [SerializeField]
    private CollisionEvent collisionEventRelay = null;

    /// <summary>
    /// Trigger callbacks pass the other Collider2D; the collision callbacks below pass a
    /// Collision2D, which carries contact data.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (trigger2DEventRelay != null)
        {
            trigger2DEventRelay.Invoke(collider, CollisionOverlapType.Enter);
        }
    }

    private void OnTriggerStay2D(Collider2D collider)
    {
        if (trigger2DEventRelay != null)
        {
            trigger2DEventRelay.Invoke(collider, CollisionOverlapType.Stay);
        }
    }

    private void OnTriggerExit2D(Collider2D collider)
    {
        if (trigger2DEventRelay != null)
        {
            trigger2DEventRelay.Invoke(collider, CollisionOverlapType.Exit);
        }
    }

    /// <summary>
    /// The 3D counterparts, raised for Collider contacts rather than Collider2D.
    /// </summary>
    private void OnTriggerEnter(Collider collider)
    {
        if (triggerEventRelay != null)
        {
            triggerEventRelay.Invoke(collider, CollisionOverlapType.Enter);
        }
    }

    private void OnTriggerStay(Collider collider)
    {
        if (triggerEventRelay != null)
        {
            triggerEventRelay.Invoke(collider, CollisionOverlapType.Stay);
        }
    }

    private void OnTriggerExit(Collider collider)
    {
        if (triggerEventRelay != null)
        {
            triggerEventRelay.Invoke(collider, CollisionOverlapType.Exit);
        }
    }

    /// <summary>
    /// Stay callbacks fire on every physics step while contact lasts, so their listeners run
    /// repeatedly.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision2DEventRelay != null)
        {
            collision2DEventRelay.Invoke(collision, CollisionOverlapType.Enter);
        }
    }

    private void OnCollisionStay2D(Collision2D collision)
    {
        if (collision2DEventRelay != null)
        {
            collision2DEventRelay.Invoke(collision, CollisionOverlapType.Stay);
        }
    }

    private void OnCollisionExit2D(Collision2D collision)
    {
        if (collision2DEventRelay != null)
        {
            collision2DEventRelay.Invoke(collision, CollisionOverlapType.Exit);
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collisionEventRelay != null)
        {
            collisionEventRelay.Invoke(collision, CollisionOverlapType.Enter);
        }
    }

    private void OnCollisionStay(Collision collision)
    {
        if (collisionEventRelay != null)
        {
            collisionEventRelay.Invoke(collision, CollisionOverlapType.Stay);
        }
    }

    private void OnCollisionExit(Collision collision)
    {
        if (collisionEventRelay != null)
        {
            collisionEventRelay.Invoke(collision, CollisionOverlapType.Exit);
        }
    }
}
