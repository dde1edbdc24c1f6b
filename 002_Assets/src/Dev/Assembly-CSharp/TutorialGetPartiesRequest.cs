/*
 * Uses the PartyGetPartiesRequest party fetch with IsRetryable overridden to false.
 */
using UnityEngine;

public class TutorialGetPartiesRequest: PartyGetPartiesRequest {

    public TutorialGetPartiesRequest(): base() {

    }

    public override bool IsRetryable {
        get {
            return false;
        }
    }
}
