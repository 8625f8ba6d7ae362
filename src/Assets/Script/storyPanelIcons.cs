/*
 * Adds nothing to menuPanelIcons; all behaviour comes from that base class.
 */
using UnityEngine;

public class storyPanelIcons : menuPanelIcons {
}
