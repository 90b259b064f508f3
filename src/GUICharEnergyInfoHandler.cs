/*
 * Draws battle and versus energy from the main inventory as "current/max" text and proportional
 * bars. The versus parts are skipped while a GUIRenWuStateHandler on the same object is the main
 * menu's current state.
 */
using UnityEngine;

public class GUICharEnergyInfoHandler : GUIStateHandler {

    public override string getName() {
        return "CharEnergyInfo";
    }

    /// <summary>
    /// Returns false outside the charEnergyInfo group or before the inventory exists; handled names
    /// return true even when they draw nothing.
    /// </summary>
    public override bool onDummyDrawComponent(GUIMain.GUIComponentGroup componentGroup, int listItemIndex, GUIMain.GUIComponent component) {
        if (componentGroup._groupName != "charEnergyInfo") {
            return false;
        }

        Inventory inv = Inventory.mainInstance;
        if (inv == null) {
            return false;
        }

        string componentName = component._name;
        Rect position = component._rect;
        GUIRenWuStateHandler handler = GetComponent<GUIRenWuStateHandler>();

        if (componentName == "versusEnergyBg") {
            // With no GUIRenWuStateHandler attached, the short-circuit draws without reading the
            // main-menu state.
            if (handler == null || GUIMainEventHandler.Instance.CurStateHandler != handler) {
                GUI.DrawTexture(position, component._texture2DList[0]);
            }
            return true;
        }
        else if (componentName == "battleEnergyNum") {
            GUI.Label(position, inv.battleEnergy + "/" + inv.BattleEnergyMax);
            return true;
        }
        else if (componentName == "versusEnergyNum") {
            if (handler == null || GUIMainEventHandler.Instance.CurStateHandler != handler) {
                GUI.Label(position, inv.versusEnergy + "/" + inv.VersusEnergyMax);
            }
            return true;
        }
        else if (componentName == "battleEnergyBar") {
            // The bar width is scaled by safeDiv of current over maximum energy; a result of 0.5
            // turns a 200-pixel bar into 100 pixels.
            position.width = GuiProgressBar.safeDiv(inv.battleEnergy, inv.BattleEnergyMax) * position.width;
            GUI.DrawTexture(position, component._texture2DList[0]);
            return true;
        }
        else if (componentName == "versusEnergyBar") {
            if (handler == null || GUIMainEventHandler.Instance.CurStateHandler != handler) {
                position.width = GuiProgressBar.safeDiv(inv.versusEnergy, inv.VersusEnergyMax) * position.width;
                GUI.DrawTexture(position, component._texture2DList[0]);
            }
            return true;
        }

        return false;
    }
}
