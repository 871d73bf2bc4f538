using UnityEngine;

/// <summary>
/// A cell that holds one runic. Friendly cells are the board and count towards the population;
/// the others are the bench.
/// </summary>
public class baseGrid : MonoBehaviour
{
    public GameObject placedObject;
    public bool isFriendly = false;

    private playerManager pm;

    void Awake()
    {
        pm = GameObject.Find("implicitPlayer").GetComponent<playerManager>();
    }

    public bool acceptObject(runic r){
        if(placedObject != null || (isFriendly && !pm.hasSparePopulation())){
            return false;
        }
        placedObject = r.gameObject;
        r.placedgrid = this;
        r.transform.position = transform.position;
        if(isFriendly){
            boardChanged(1);
        }
        return true;
    }

    public void loseObject(runic r){
        if(placedObject != r.gameObject){
            return;
        }
        placedObject = null;
        r.placedgrid = null;
        if(isFriendly){
            boardChanged(-1);
        }
    }

    private void boardChanged(int amount){
        pm.shiftCurrentPopulation(amount);
        pm.updateKindsList();
        pm.updateRunicStats();
    }

    /// <summary>
    /// Moves the selected runic here; it stays where it was when this cell refuses it.
    /// </summary>
    void OnMouseDown()
    {
        runic selected = pm.gamemanager.GetComponent<uiManager>().selectedRunic;
        if(selected == null || selected.placedgrid == null || placedObject != null){
            return;
        }
        baseGrid from = selected.placedgrid;
        from.loseObject(selected);
        if(!acceptObject(selected)){
            from.acceptObject(selected);
        }
    }
}
