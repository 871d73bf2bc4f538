/*
 * Fills the panel with up to offerCount units. Each offer draws a tier from playerManager's
 * drawChance and then a random runicData of that tier, and is a clone of the first start runic,
 * placed as a child of this panel. Clicking an offer reaches buy, which checks cash and
 * acquisition before moving the unit off the panel.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The shop panel: offers drawn by tier with the player's draw chances; an offer costs its tier.
/// </summary>
public class shop : MonoBehaviour
{
    public int offerCount = 5;

    private List<runic> offers = new List<runic>();

    // The panel may be hidden, and not yet awake, when a battle first draws its offers.
    private playerManager pm => GameObject.Find("implicitPlayer").GetComponent<playerManager>();

    public void refreshOffers(){
        foreach(runic r in offers){
            if(r != null && r.inShopOrLibrary){
                Destroy(r.gameObject);
            }
        }
        offers.Clear();
        playerManager player = pm;
        // The prefab's fields are set before each Instantiate, so the clone's Awake reads the new
        // runicID.
        runic prefab = player.startRunics[0];
        for(int i = 0; i < offerCount; i++){
            runicData d = draw(player);
            if(d != null){
                prefab.runicID = d.runicID;
                prefab.inShopOrLibrary = true;
                // Offers sit 10 units apart along x.
                offers.Add(Instantiate(prefab.gameObject, transform.position + new Vector3(i * 10, 0, 0), Quaternion.identity, transform).GetComponent<runic>());
            }
        }
    }

    private runicData draw(playerManager player){
        float roll = UnityEngine.Random.Range(0f, 100f);
        int tier = 0;
        // drawChance values are percentages consumed in order. With chances [60, 30, …] and roll
        // 75, the 60 is passed, leaving 15 < 30, so tier index 1 gives pool tier 2. An empty pool
        // gives null, and that offer is skipped.
        while(tier < 4 && roll >= player.drawChance[tier]){
            roll -= player.drawChance[tier];
            tier++;
        }
        List<runicData> pool = player.theAtlas.library.FindAll(d => d.tier == tier + 1);
        return pool.Count == 0 ? null : pool[UnityEngine.Random.Range(0, pool.Count)];
    }

    public void onRefreshClicked(){
        if(pm.canRefreshShop()){
            refreshOffers();
        }
    }

    public void buy(runic r){
        playerManager player = pm;
        // Short-circuits, so acquireRunic runs only after the cash and acquire checks pass, and
        // cash is spent only after it succeeds.
        if(!player.canUseCash(r.tier) || !player.checkCanAcquire(r) || !player.acquireRunic(r)){
            return;
        }
        player.useCash(r.tier);
        r.transform.parent = null;
        player.acceptByProperGrid(r);
    }
}
