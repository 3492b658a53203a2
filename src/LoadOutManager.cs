/*
 * Manages the Adventure-mode load-out: three slots that the player fills from the unit panel.
 * units, closeButtons and adventureModeUnits share slot indices. unitNameSlotMap records which
 * slot holds each unit name, so a unit can fill only one slot at a time. Awake restores the squad
 * from TelneRenMain.adventureModeUnits. LoadLevel writes the chosen units back there before
 * loading LevelLoad.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LoadOutManager : MonoBehaviour
{
    public GameObject selectUnitPanel;
    public GameObject theGray;

    public UIImageButton battleButton;
    public UIButton disabledBattleButton;

    public GameObject alert;

    [SerializeField]
    public List<UnitUI> units = new List<UnitUI>();

    //Means less work for us
    [SerializeField]
    public List<GameObject> closeButtons = new List<GameObject>();
  
    //maps unit names to slots by index
    private Dictionary<string, int> unitNameSlotMap = new Dictionary<string, int>();

    /// <summary>
    /// There is one entry per slot, and null marks an empty slot.
    /// </summary>
    private List<AssetUnit> adventureModeUnits = new List<AssetUnit>(3) {null, null, null};

    public UITexture scenarioImage;
    public UILabel scenarioName;
    public UILabel scenarioDescription;

    private int selectedSlot;

    private ScenarioMetadata scenarioMetaData;

    private void Awake()
    {
        SetBattleButtonState(false);

        // The scenario was set by LevelSelectUI before this scene loaded.
        scenarioMetaData = TelneRenMain.CurrentLevel;

        DisplayScenarioData();

        SelectPreviousSquad();
    }

    private void DisplayScenarioData()
    {
        scenarioImage.mainTexture = scenarioMetaData.ImageTexture;
        scenarioName.text = scenarioMetaData.title;
        scenarioDescription.text = scenarioMetaData.scenarioDescription;
    }

    public void SlotSelected(int slotNumber)
    {
        // An out-of-range index keeps the previous selection and only logs a warning.
        if (slotNumber < units.Count)
        {
            selectedSlot = slotNumber;
        }
        else
        {
            Debug.LogWarning("Unit slot index out of range!");
        }
    }

    private void SelectPreviousSquad()
    {
        // Saved units restore into slots 0, 1 and 2 in order. A saved squad [A, C], left from
        // slots [A, null, C], comes back in slots 0 and 1.
        if (TelneRenMain.adventureModeUnits == null)
        {
            return;
        }

        for (int i = 0; i < TelneRenMain.adventureModeUnits.Count; i++)
        {
            selectedSlot = i;
            SetUnit(TelneRenMain.adventureModeUnits[i]);
        }
    }

    public void SetUnit(AssetUnit assetUnit)
    {
        // Picking a unit hides the alert and closes the picker and its gray overlay.
        alert.SetActive(false);

        if (!battleButton.isEnabled)
        {
            SetBattleButtonState(true);
        }

        selectUnitPanel.SetActive(false);
        theGray.SetActive(false);

        //If this unit is already selected on another slot, cancel that selection
        if (unitNameSlotMap.ContainsKey(assetUnit.name))
        {
            int slotIndex;
            unitNameSlotMap.TryGetValue(assetUnit.name, out slotIndex);
            adventureModeUnits[slotIndex] = null;
            units[slotIndex].gameObject.SetActive(false);
            closeButtons[slotIndex].SetActive(false);
            unitNameSlotMap.Remove(assetUnit.name);

        }

        //If we're replacing an existing unit
        string oldUnitToRemove =
            unitNameSlotMap.FirstOrDefault(x => x.Value == selectedSlot).Key;

        if (oldUnitToRemove != null)
        {
            unitNameSlotMap.Remove(oldUnitToRemove);
        }

        //this->configure
        units[selectedSlot].Configure(assetUnit);
        units[selectedSlot].gameObject.SetActive(true);
        //flip the close X to visible
        closeButtons[selectedSlot].SetActive(true);

       unitNameSlotMap.Add(assetUnit.name, selectedSlot);

       adventureModeUnits[selectedSlot] = assetUnit;

    }

    public void RemoveUnit(int slotIndex)
    {
        units[slotIndex].gameObject.SetActive(false);
        closeButtons[slotIndex].SetActive(false);

        
        var unitNameToRemove = unitNameSlotMap.FirstOrDefault(x => x.Value == slotIndex).Key;

        unitNameSlotMap.Remove(unitNameToRemove);

        adventureModeUnits[slotIndex] = null;

        // The battle button is disabled again only when every slot is empty.
        if(!IsAUnitSelected())
        {
            SetBattleButtonState(false);
        }
    }

    public void ToMap()
    {
        GA.API.Design.NewEvent("button:loadout_cancel");
        
        StartCoroutine(GotoScene("LevelSelect"));
    }

    public void LoadLevel()
    {
        GA.API.Design.NewEvent("button:loadout_battle");

        TelneRenMain.gameMode = GameMode.Adventure;

        //Trim the null entries before we send them out 
        adventureModeUnits.RemoveAll(unit => unit == null);

        TelneRenMain.adventureModeUnits = adventureModeUnits;

        StartCoroutine(GotoScene("LevelLoad"));
    }

    private bool IsAUnitSelected()
    {
        foreach (var unit in adventureModeUnits)
        {
            if (unit != null)
            {
                return true;
            }
        }

        return false;
    }

    private void SetBattleButtonState(bool enabled)
    {
        battleButton.isEnabled = enabled;
        disabledBattleButton.isEnabled = !enabled;

        if (enabled)
        {
            TweenColor.Begin(battleButton.gameObject, 0.125f, Color.white);
            // Both branches require a child named "Label". The button fades over 0.125 s, and the
            // label changes at once.
            TweenColor.Begin(battleButton.transform.FindChild("Label").gameObject, 0.0f, Color.black);
        }
        else
        {
            // The disabled look is a half-transparent gray button with a half-transparent black
            // label.
            TweenColor.Begin(battleButton.gameObject, 0.125f, new Color(0.4f,0.4f,0.4f,0.5f));
            TweenColor.Begin(battleButton.transform.FindChild("Label").gameObject, 0.0f, new Color(0.0f, 0.0f, 0.0f, 0.5f));
        }
    }

    private IEnumerator GotoScene(string sceneName)
    {
        Application.backgroundLoadingPriority = ThreadPriority.High;
        while (!Application.CanStreamedLevelBeLoaded(sceneName))
        {
            yield return null;
        }
        Application.backgroundLoadingPriority = ThreadPriority.Low;

        Application.LoadLevel(sceneName);
    }
}
