/*
 * Keeps a row of at most ten child copies of the manq prefab, spaced 0.47 apart along local x. The
 * parent shifts by half that spacing on each add or remove, so the row stays centred where it was.
 * setManq sets the count in one call and either places the row at a given world position or
 * applies the same half-spacing shift for each child added or removed.
 */
using UnityEngine;
using UnityEngine.UI;

public class ManqsScript : MonoBehaviour
{ 
    public GameObject manq;

	public void addManq()
	{
		// Example: with children at 0 and 0.47, a third goes at 0.94 and the parent moves by
		// -0.235, so the row's middle stays put.
		if (transform.childCount < 10) {
			GameObject man = Instantiate(manq,Vector3.one,new Quaternion(0,180,0,0));
			man.transform.SetParent(transform);
			// SetParent has already raised childCount, so childCount-1 is the new child's index.
			man.transform.localPosition = new Vector3((transform.childCount-1)*0.47f,0,0);
			man.transform.localRotation = new Quaternion(0,180,0,0);
			transform.Translate(new Vector3(-0.235f,0,0));
		}
	}

	public void removeManq()
	{
		if (transform.childCount > 0) {
			Destroy(transform.GetChild(transform.childCount-1).gameObject);
			transform.Translate(new Vector3(0.235f,0,0));
		}
	}

	public void moveRight()
	{
		transform.Translate(Vector3.right*0.1f);
	}

	public void moveleft()
	{
		transform.Translate(Vector3.left*0.1f);
	}

	public void setManq(int n,Vector3 p)
	{
		// A negative dif means children must be added; a positive one means the last dif children
		// are removed.
		int dif = transform.childCount - n;

		if (dif < 0) {
			for (int i = 0; i < dif*-1; i++) {
				GameObject man = Instantiate (manq, Vector3.one, new Quaternion (0, 180, 0, 0));
				man.transform.SetParent (transform);
				man.transform.localPosition = new Vector3 ((transform.childCount - 1) * 0.47f, 0, 0);
				man.transform.localRotation = new Quaternion (0, 180, 0, 0);
			}
		}

		if (dif > 0) {
			removeManqs(dif);
		}

        transform.position = p;

	}

    public void setManq(int n)
    {
        int dif = transform.childCount - n;

        if (dif < 0)
        {
            for (int i = 0; i < dif * -1; i++)
            {
                GameObject man = Instantiate(manq, Vector3.one, new Quaternion(0, 180, 0, 0));
                man.transform.SetParent(transform);
                man.transform.localPosition = new Vector3((transform.childCount - 1) * 0.47f, 0, 0);
                man.transform.localRotation = new Quaternion(0, 180, 0, 0);
            }
        }

        if (dif > 0)
        {
            removeManqs(dif);
        }

        // Moves half a spacing per child in the direction that recentres the row: removing two
        // gives +0.47, and adding two gives -0.47.
        transform.Translate(new Vector3(dif*0.235f, 0, 0));

    }

    public void removeManqs(int dif)
    {
        
        // The index is taken once; Destroy takes effect at the end of the frame, so childCount
        // does not shrink during the loop.
        int originalIndex = transform.childCount -1;

        for (int i = 0; i < dif; i++)
        {
            Destroy(transform.GetChild(originalIndex-i).gameObject);
        }
    }

    public int getManqNumber()
    {
        return transform.childCount;
    }

    public Vector3 getManqPos()
    {
        return transform.position;
    }

}
