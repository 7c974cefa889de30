/*
 * Defines the services entities call on from the running game: reading the map, reporting moves,
 * blocks, jumpscares and state changes, asking whether the player is watching a node or has the
 * camera monitor up, draining power, playing sounds and starting coroutines.
 */
using System.Collections;
using UnityEngine;
using ZenleVia.FiveNightsHosBengansMormor.Entities;

namespace ZenleVia.FiveNightsHosBengansMormor.Managers
{
    public interface IGameContext
    {
        GameMap GameMap { get; }

        void NotifyEntityMoved(Entity entity, MapNode from, MapNode to, bool isQuiet);
        void NotifyEntityBlocked(Entity entity);
        void NotifyEntityJumpscare(Entity entity);
        void UpdateEntityState(Entity entity, int state);
        void TriggerSoltalioRun(SoltalioEntity soltalio, bool attackLeft, float runDuration, bool visualConfirm);
        bool IsPlayerWatchingNode(MapNode node);
        bool IsCameraMonitorUp();
        void DrainPower(float amount);
        Coroutine RunCoroutine(IEnumerator routine);
        void TriggerRandomSoundEffect(EntityDefinition.AudioEntry[] audioEntries, MapNode node);
    }
}
