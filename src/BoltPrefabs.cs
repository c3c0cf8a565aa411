/*
 * Names 47 networked prefabs as static readonly PrefabId values, one number per field with none
 * repeated, so code picks a prefab by field rather than by raw number. Being readonly statics, the
 * ids are set once when the class is first used and can't be reassigned.
 */
using Bolt;

/// <summary>
/// Bolt's table of the project's networked prefabs, generated from the project's Bolt assets. The host gives each id
/// its template with BoltNetwork.RegisterPrefab.
/// </summary>
public static class BoltPrefabs
{
    /// <summary>
    /// Numbering starts at 1 and rises by one down the list, so no field holds PrefabId 0.
    /// </summary>
    public static readonly PrefabId Candy_1 = new PrefabId(1);
    public static readonly PrefabId Crosshairs = new PrefabId(2);
    public static readonly PrefabId Door_02_1_ = new PrefabId(3);
    public static readonly PrefabId Faceball_Ball = new PrefabId(4);
    public static readonly PrefabId FingergunsCrosshair = new PrefabId(5);
    public static readonly PrefabId Ghost = new PrefabId(6);
    /// <summary>
    /// The plain Goober and its twelve Goober_ variants hold ids 7 through 19; GooberTotem, at 20,
    /// is a separate entry.
    /// </summary>
    public static readonly PrefabId Goober = new PrefabId(7);
    public static readonly PrefabId Goober_Adventure = new PrefabId(8);
    public static readonly PrefabId Goober_Bubble = new PrefabId(9);
    public static readonly PrefabId Goober_Bubble_Face = new PrefabId(10);
    public static readonly PrefabId Goober_Car_Twisted_System = new PrefabId(11);
    public static readonly PrefabId Goober_Custom_Gravity = new PrefabId(12);
    public static readonly PrefabId Goober_Eating = new PrefabId(13);
    public static readonly PrefabId Goober_Fingerguns = new PrefabId(14);
    public static readonly PrefabId Goober_Hammer = new PrefabId(15);
    public static readonly PrefabId Goober_Networked_Bumpercar = new PrefabId(16);
    public static readonly PrefabId Goober_Paperboy = new PrefabId(17);
    public static readonly PrefabId Goober_Swimming = new PrefabId(18);
    public static readonly PrefabId Goober_Thinking = new PrefabId(19);
    public static readonly PrefabId GooberTotem = new PrefabId(20);
    /// <summary>
    /// The five Networked_ entries take ids 21 through 25; NetworkedPlayerManager, with no
    /// underscore, follows at 26.
    /// </summary>
    public static readonly PrefabId Networked_Falling_Head_Hazard = new PrefabId(21);
    public static readonly PrefabId Networked_Holdable_Brain = new PrefabId(22);
    public static readonly PrefabId Networked_Holdable_Goober_Head = new PrefabId(23);
    public static readonly PrefabId Networked_Rock = new PrefabId(24);
    public static readonly PrefabId Networked_Rock_Head = new PrefabId(25);
    public static readonly PrefabId NetworkedPlayerManager = new PrefabId(26);
    public static readonly PrefabId Paperboy_Package = new PrefabId(27);
    /// <summary>
    /// PizzaBoxOpen and PizzaBoxOpen_1_ are two distinct prefabs, with ids 28 and 29.
    /// </summary>
    public static readonly PrefabId PizzaBoxOpen = new PrefabId(28);
    public static readonly PrefabId PizzaBoxOpen_1_ = new PrefabId(29);
    /// <summary>
    /// The seventeen Prop_ prefabs fill ids 30 through 46 in one unbroken run.
    /// </summary>
    public static readonly PrefabId Prop_Bar_Stool = new PrefabId(30);
    public static readonly PrefabId Prop_Big_Chair_01 = new PrefabId(31);
    public static readonly PrefabId Prop_Big_Clock = new PrefabId(32);
    public static readonly PrefabId Prop_Chair_01 = new PrefabId(33);
    public static readonly PrefabId Prop_Chair_06 = new PrefabId(34);
    public static readonly PrefabId Prop_Couch_02 = new PrefabId(35);
    public static readonly PrefabId Prop_Cushion_01_1_ = new PrefabId(36);
    public static readonly PrefabId Prop_Cushion_02 = new PrefabId(37);
    public static readonly PrefabId Prop_Desk_Chair = new PrefabId(38);
    public static readonly PrefabId Prop_Flower_Pot_01 = new PrefabId(39);
    public static readonly PrefabId Prop_Game_01_1_ = new PrefabId(40);
    public static readonly PrefabId Prop_Game_Pad = new PrefabId(41);
    public static readonly PrefabId Prop_Small_Table_03 = new PrefabId(42);
    public static readonly PrefabId Prop_Small_Table_08 = new PrefabId(43);
    public static readonly PrefabId Prop_Speaker_03 = new PrefabId(44);
    public static readonly PrefabId Prop_Table_03 = new PrefabId(45);
    public static readonly PrefabId Prop_Tv_06 = new PrefabId(46);
    /// <summary>
    /// The highest id in the table is 47; a new field needs a number not already used here.
    /// </summary>
    public static readonly PrefabId Quality_Control_Bomb = new PrefabId(47);
}
