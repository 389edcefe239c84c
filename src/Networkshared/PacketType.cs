/*
 * Lists every packet kind as a byte. Each packet's Serialize writes its value first, and
 * NetworkClient casts the first received byte back to choose the class. Values count up from zero
 * in declaration order.
 */
namespace NetworkShared
{
    /// <summary>
    /// The first byte of every packet. Client requests come first, then the server's answers.
    /// </summary>
    public enum PacketType : byte
    {
        /// <summary>
        /// Inserting, removing or reordering a member shifts the value of every member after it.
        /// Both ends must use the same list, or packets are read as the wrong class.
        /// </summary>
        AuthRequest,
        CreateAccountRequest,
        CharacterListRequest,
        CreateCharacterRequest,
        CharacterSelectionRequest,
        ServerStatusRequest,
        EquipmentStatusRequest,
        SceneCreatureStatusRequest,
        SceneNpcStatusRequest,
        SceneItemStatusRequest,
        ItemStatusRequest,
        MovementRequest,
        RotationRequest,
        AnimationRequest,
        DamageRequest,
        ExperienceRequest,
        ManaRequest,
        HealthRequest,
        CharacterAttributeRequest,
        ItemPickUpRequest,

        /// <summary>
        /// The answers start at 20, straight after the twenty requests numbered 0 to 19.
        /// </summary>
        OnAuth,
        OnAuthFail,
        OnCreateAccount,
        CharacterListResponse,
        OnCreateCharacter,
        OnCharacterSelection,
        OnServerStatus,
        OnEquipmentStatus,
        OnSceneCreatureStatus,
        OnSceneNpcStatus,
        OnSceneItemStatus,
        OnItemStatus,
        OnCreateSceneCreature,
        OnCreateSceneNpc,
        OnDeleteSceneEntity,
        OnMovement,
        OnRotation,
        OnAnimation,
        OnPositionCorrection,
        OnDamage,
        OnExperience,
        OnExperienceFail,
        OnMana,
        OnHealth,
        OnCharacterAttribute,
        OnSceneChange,
        OnItemPickUp
    }
}
