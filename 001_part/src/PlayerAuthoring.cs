/*
 * Marks a converted GameObject as the player and gives it look angles, so the systems that filter
 * on Player act on it.
 */
using Unity.Entities;
using Unity.Rendering;
using Unity.Transforms;
using UnityEngine;

[RequiresEntityConversion]
public class PlayerAuthoring : MonoBehaviour, IConvertGameObjectToEntity
{
    public void Convert(Entity entity, EntityManager dstManager, GameObjectConversionSystem conversionSystem)
    {
        dstManager.AddComponent<Player>(entity);
        dstManager.AddComponent<LookAngle>(entity);
    }
}
