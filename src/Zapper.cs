/*
 * A pooled hurdle that jumps onto a target tile and returns itself to Pooler after 7.5 seconds. It
 * calls Zapped on any Player-tagged collider that enters its trigger.
 */
using System.Collections;
using UnityEngine;

public class Zapper : Hurdle
{
    public override void ActivateHurdle(Tile target)
    {
        transform.position = target.transform.position;

        StartCoroutine(WaitAndReturn());
    }

    IEnumerator WaitAndReturn()
    {
        yield return new WaitForSeconds(7.5f);
        Pooler.Instance.ReturnTheUsedItem(id, this);
    }
    
    void OnTriggerEnter(Collider target)
    {
        print(this.name + " is hitting with " + target.name);
        if (target.CompareTag("Player"))
        {
            target.transform.GetComponent<Player>().Zapped();
        }
    }
}
