using UnityEngine;

// Shows the crossbar hits as TimeTxtScript shows the round's time.
public class HitsTxtScript : TimeTxtScript {
}
