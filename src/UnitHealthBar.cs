/*
 * Drives a floating health bar that sits under a unit's object. Awake subscribes to health-update
 * and unit-destroy events for every unit, and each handler acts only when the event's unitID
 * equals the id cached in Start from the parent UnitEntity. Start draws the initial fill and then
 * deactivates the bar until the first health event arrives. LateUpdate turns the bar toward the
 * camera each frame and applies the static hideAllHealthBars switch by toggling the first child.
 */
using UnityEngine;

public class UnitHealthBar : MonoBehaviour
{
    private UISprite healthBar;
    private FollowUnitCamera followUnitCamera;
    private int unitID;
    private Unit unit;
    private bool hasHadDamage;
		
	public static bool hideAllHealthBars = false;
	private bool showing = true;
	
    private void Awake()
    {
        EventManager em = EventManager.Instance;

        em.AddListener<UnitHealthUpdateEvent>(OnUnitHealthUpdateEvent);
        em.AddListener<UnitDestroyEvent>(OnUnitDestroy);
    }

    private void OnDestroy()
    {
        EventManager em = EventManager.Instance;

        em.RemoveListener<UnitHealthUpdateEvent>(OnUnitHealthUpdateEvent);
        em.RemoveListener<UnitDestroyEvent>(OnUnitDestroy);
    }

    private void Start()
    {
		if (hideAllHealthBars == true)
		{
			showing = false;
			transform.GetChild(0).gameObject.SetActive(false);
		}
		
        followUnitCamera = Camera.main.GetComponent<FollowUnitCamera>();
        healthBar = transform.Find("EnemyHealthBar/Health Bar Fill/Foreground").GetComponent<UISprite>();

        unit = transform.parent.GetComponent<UnitEntity>().Unit;
        // Cached because both event handlers compare against this id.
        unitID = unit.id;

        UpdateHealth(unit.health);

        // Stays hidden until the first health update turns it back on.
        gameObject.SetActive(false);
    }

    private void LateUpdate()
    {
		
		// These two checks keep showing in step with the static flag; while hidden the method
		// returns early and skips the facing step.
		if(showing == true && hideAllHealthBars == true)
		{
			showing = false;
			transform.GetChild(0).gameObject.SetActive(false);
			return;
		}
		
		if(hideAllHealthBars == false && showing == false)
		{
			showing = true;
			transform.GetChild(0).gameObject.SetActive(true);
		}
		
        Vector3 followTarget = followUnitCamera.GetTarget();
        Vector3 lookPoint = Camera.main.transform.position;

        // Shifting the camera position by the unit's offset from the follow target makes every bar
        // face in parallel; camera (0,10,-10), target (0,0,0), unit (5,0,0) gives look point
        // (5,10,-10).
        lookPoint.x += transform.parent.position.x - followTarget.x;
        lookPoint.z += transform.parent.position.z - followTarget.z;

        transform.LookAt(lookPoint);
    }

    private void OnUnitHealthUpdateEvent(UnitHealthUpdateEvent evt)
    {
        if (unitID == evt.unitID)
        {
            // Zero or negative health removes the bar before any fill update.
            if (evt.health <= 0)
            {
                Destroy(gameObject);
                return;
            }
            if (!hasHadDamage)
            {
                hasHadDamage = true;
                gameObject.SetActive(true);
            }
            UpdateHealth(evt.health);
        }
    }

    private void OnUnitDestroy(UnitDestroyEvent evt)
    {
        if (unitID == evt.unitID)
        {
            Destroy(gameObject);
        }
    }

    public void UpdateHealth(int health)
    {
		// Zero health destroys the bar; negative values fall through to a fill of 0.
		if (health == 0)
		{
			Destroy(gameObject);
			return;
		}
		float percent;
        if (health <= 0)
        {
            percent = 0;
        }
        else
        {
            //this can be over max health by frame this is executed considering
            //how fast the hp is drained and should probably be time allotted to it being executed
            percent = Mathf.Clamp01((float)health/(float)unit.maxHealth);
        }

        UISlider slider =  transform.Find("EnemyHealthBar/Health Bar Fill").GetComponent<UISlider>();
		slider.sliderValue = percent;

        // Colour bands by fill: below 0.25 red, below 0.55 orange, otherwise green; health 30 of
        // maxHealth 100 gives 0.3 and orange.
        if (percent < 0.25f)
        {
            healthBar.color = new Color32(222, 46, 71, 255);
        }
        else if (percent < 0.55f)
        {
			healthBar.color = new Color32(235, 163, 60, 255);
        }
        else
        {
            healthBar.color = new Color32(46, 222, 81, 255);
        }
    }
}
