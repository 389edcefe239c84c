public enum EntityType
{
    Character,
    Creature,
    Npc,
    Item
}

public enum DamageType
{
    Normal
}

public enum DamageSource
{
    Player
}

public enum AnimationType
{
    Idle,
    Walk,
    Attack,
    Dead
}

public enum ActionType
{
    Use,
    Equip,
    Unequip,
    PickUpAndEquipItem,
    PickUpAtOwnerContainer
}

public enum InteractionType
{
    LeftClick,
    Use,
    Equip,
    Unequip
}

public enum WeaponType
{
    Melee = 0,
    Range,
    Mage
}

/// <summary>
/// Each value is an index into EquipmentManager.currentEquipment.
/// </summary>
public enum EquipmentSlot
{
    Head,
    Chest,
    Weapon = 2,
    Legs,
    Boots,
    Container
}
