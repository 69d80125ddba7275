/*
 * Base class for objects the player can interact with. Start calls Init, which puts the object on
 * the interactable layer and caches the StateMachineManager. Subclasses override the virtual hooks
 * to change interaction, visibility and position behaviour. A subclass that overrides Init must
 * call the base version, or Interact finds no cached manager.
 */
using UnityEngine;
using Common.Managers;
using Menu;

public class Interactable : MonoBehaviour {

    public GameobjectStartData _mobData;
    /// <summary>
    /// Builds start data from this object on first read if none is assigned.
    /// </summary>
    public GameobjectStartData mobData
    {
        get
        {
            if (_mobData == null)
            {
                _mobData = new GameobjectStartData(gameObject);
            }
            return _mobData;
        }
        set
        {
            _mobData = value;
        }
    }

    public GameplayModules moduleToShow = GameplayModules.NONE;

    StateMachineManager stateMachineManager;

    void Start()
    {
        Init();
    }

    public GameobjectStartData GetStartData()
    {
        // Replaces any earlier start data with a new snapshot on every call, and also sets the
        // layer.
        mobData = new GameobjectStartData(gameObject);
        gameObject.layer = LayerConst.GetInteractableLayer();
        return mobData;
    }

    public virtual void Init()
    {
        gameObject.layer = LayerConst.GetInteractableLayer();
        stateMachineManager = Manager.Get<StateMachineManager>();
    }

    public virtual void Interact()
    {
        // The state check only leaves this base method. Subclasses that call base.Interact still
        // continue with their own code.
        if (stateMachineManager.IsCurrentStateA<QuestState>())
        {
            return;
        }
    }

    public virtual Sprite GetInteractIcon()
    {
        return null;
    }

    //interactions start

    public virtual bool OnInteractionStart()
    {
        return false;
    }

    public virtual bool OnInteractionEnd()
    {
        return false;
    }

    //interaction end

    //display start

    public virtual bool ShouldShow()
    {
        return true;
    }

    public virtual void OnVisible(bool becameVisible)
    {

    }

    //display end

    //behaviour

    public virtual bool CanInteract()
    {
        return true;
    }

    public virtual Vector3 GetInterationsPosition()
    {
        return transform.position;
    }

    public virtual string GetInteractionInfo()
    {
        return string.Empty;
    }

    public virtual string GetId()
    {
        Vector3 p = transform.position;
        // Identifies the object by its position rounded to four decimals. For example, (1, 2.5,
        // -3) gives "1.0000|2.5000|-3.0000", so two objects at the same rounded position share an
        // id.
        return string.Format("{0:0.0000}|{1:0.0000}|{2:0.0000}", p.x, p.y, p.z);
    }

}
