/*
 * Base class for projectile movers. Subclasses implement Run to move toward target, and Finish
 * marks the motor done once, reports the hit to the target and destroys the object. An optional
 * timeout ends the motor through Finish.
 */
using UnityEngine;
using System.Collections;

public abstract class Motor : MonoBehaviour
{
    public float timeout = 0;

    public bool Finished
    {
        get;
        private set;
    }

    private Transform _targetAnchor;
    public Transform targetAnchor
    {
        get
        {
            if (_targetAnchor == null)
            {
                _targetAnchor = target.anchorConstant;
            }

            return _targetAnchor;
        }

        private set {}
    }

    [HideInInspector]public Target target;
    
    public abstract IEnumerator Run();
    
    private void Start()
    {
        Finished = false;
        
        if (timeout > 0)
        {
            StartCoroutine(Timeout());
        }
    }

    public void Finish(float delay = 0.0f)
    {
        // Prevents a second hit report when both Run and the timeout call Finish.
        if (!Finished)
        {
            Finished = true;

            if (target)
            {
                target.WasHit(this);
            }
            
            Destroy(gameObject, delay);
        }
    }

    IEnumerator Timeout()
    {
        yield return new WaitForSeconds(timeout);
        
        Finish();
    }
}
