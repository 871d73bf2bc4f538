/*
 * Each item is a clone of itemPrefab, named and labeled by its ID. Clicking it runs a use check,
 * and the item is destroyed and dropped from the list only when that check returns true. A failed
 * acquire, or equipping with no runic selected, keeps the item.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The backpack: a runic item is acquired by its ID when used, an equipment item equips the
/// selected runic.
/// </summary>
public class KnapsackPanel : MonoBehaviour
{
    public GameObject itemPrefab;

    private List<GameObject> items = new List<GameObject>();
    private playerManager pm;
    private uiManager ui;

    void Awake()
    {
        pm = GameObject.Find("implicitPlayer").GetComponent<playerManager>();
        ui = pm.gamemanager.GetComponent<uiManager>();
    }

    public void getItem(runicData d){
        // acquireRunic runs only when checkCanAcquire passes, because && stops at the first false.
        addItem(d.runicID, () => pm.checkCanAcquire(d.runicID) && pm.acquireRunic(d.runicID));
    }

    public void getItem(equipmentData e){
        addItem(e.equipmentID, () => {
            if(ui.selectedRunic == null){
                return false;
            }
            ui.selectedRunic.equipped1 = e;
            return true;
        });
    }

    // A used item leaves the backpack.
    private void addItem(string label, System.Func<bool> use){
        GameObject item = Instantiate(itemPrefab, transform.Find("GameObject"));
        item.name = "item " + label;
        item.GetComponent<Text>().text = label;
        item.GetComponent<Button>().onClick.AddListener(() => {
            if(use()){
                items.Remove(item);
                Destroy(item);
            }
        });
        items.Add(item);
    }

    /// <summary>
    /// The list is cleared after the loop, so it holds no destroyed items afterwards.
    /// </summary>
    public void removeAllItems(){
        foreach(GameObject item in items){
            Destroy(item);
        }
        items.Clear();
    }
}
