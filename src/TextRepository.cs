/// <summary>
/// Every text the game shows: the tutorial's text scenes, the closing words and the tips shown
/// after a cleared room.
/// </summary>
public static class TextRepository
{
    /// <summary>
    /// One entry for each text scene of TutorialManager.changePhase; the comment names the phase
    /// that opens it.
    /// </summary>
    public static string[][] TutorialText =
    {
        // Phase 0: first room
        new string[]
        {
            "Welcome to the tutorial.",
            "Move with W, A, S and D.",
            "Walk to the right and follow the corridor."
        },
        // Phase 2: the doors close behind the player
        new string[]
        {
            "The doors are locked. There is an enemy in this room.",
            "You have no weapon yet.",
            "Walk to the far right side of the room."
        },
        // Phase 4: the player went down
        new string[]
        {
            "Not that way.",
            "Walk to the right side of the room."
        },
        // Phase 5: shooting
        new string[]
        {
            "Here is your weapon.",
            "Aim with the mouse and left click to shoot.",
            "Press R to reload.",
            "Defeat the enemy."
        },
        // Phase 7: the first enemy is down
        new string[]
        {
            "Well done. Enemies leave essence behind.",
            "The doors are open. Keep going to the right."
        },
        // Phase 9: three enemies ahead
        new string[]
        {
            "Three enemies are waiting ahead.",
            "Hold the right mouse button over a barrel to drag it.",
            "Line the three barrels up a few steps ahead of you as cover."
        },
        // Phase 11: the player walked out of cover
        new string[]
        {
            "Stay back.",
            "Drag the barrels with the right mouse button and line them up in front of you."
        },
        // Phase 12: the barrels are in place
        new string[]
        {
            "Good cover. They can't shoot you through the barrels.",
            "Here they come. Aim with the mouse and hold your ground."
        },
        // Phase 14: the enemies hold their positions
        new string[]
        {
            "See the explosive barrel?",
            "Drag it with the right mouse button into their line of fire."
        },
        // Phase 17: after the chain reaction
        new string[]
        {
            "Boom. Explosions hurt everything close to them.",
            "You can walk, shoot and drag again.",
            "The door is open. Keep going to the right."
        },
        // Phase 19: blinking
        new string[]
        {
            "Press F to blink a short way toward the mouse.",
            "Blinking uses force and needs a moment to recharge.",
            "Follow the corridor to the right."
        },
        // Phase 21: the enemies of the next room
        new string[]
        {
            "More enemies, and the door is locked.",
            "Press Q to use your weapon's special ability.",
            "It uses force and needs time to recharge.",
            "Defeat them from the door."
        },
        // Phase 23: the player ran past the enemies
        new string[]
        {
            "Don't run in.",
            "Stay by the door and defeat them."
        },
        // Phase 24: upgrades
        new string[]
        {
            "Well done. You earned more essence.",
            "Press B to open the upgrades.",
            "Click a skill to unlock it with your essence.",
            "Then walk to the end of the room."
        },
        // Phase 251: the player skipped the upgrades
        new string[]
        {
            "Unlock a skill first.",
            "Press B and click a skill to unlock it."
        },
        // Phase 26: recalling
        new string[]
        {
            "Press 1 to recall.",
            "You vanish and come back at the start.",
            "Recall does not work during a fight.",
            "Recall now, then take a few steps."
        },
        // Phase 28: the player is back at the start
        new string[]
        {
            "Now you know every ability.",
            "The door on the left is open.",
            "Walk through it to the last room."
        },
        // Phase 30: the end of the tutorial
        new string[]
        {
            "That is the end of the tutorial.",
            "Find the exit and press E on it to begin.",
            "Good luck."
        }
    };

    /// <summary>
    /// Entry 0: the closing words after the final boss.
    /// </summary>
    public static string[][] DevText =
    {
        new string[]
        {
            "You did it. Both bosses are down.",
            "Thank you for playing.",
            "The exit is ahead. Go on when you are ready."
        }
    };

    // Tips shown after a cleared room
    public static string UpgradeTip = "You have essence to spend. Press B to upgrade.";
    public static string TeleportTip = "Taking hits? Press F to blink out of danger.";
    public static string RecallTip = "Press 1 to recall to the start when you are not fighting.";
    public static string AbilityTip = "Press Q to use your weapon ability.";
}
