/*
 * Each id is created once, when the class loads, so callers reuse these values instead of calling
 * Str.create every time.
 */
using ni.utils.str;

namespace ni.game.logic
{
    /// <summary>
    /// Shared string ids: blackboard keys, states, dot kinds, animation and brain names.
    /// </summary>
    public static class SystemStrings
    {
        /// <summary>
        /// The blackboard key for a worker's progress. UnitWorkQueue.acceptWork sets it to
        /// str_stopped, and parkWorkerAtBase clears it to null.
        /// </summary>
        public static readonly Str str_workingProcess = Str.create("workingProcess");
        /// <summary>
        /// The value stored under str_workingProcess when a worker has just been handed work and
        /// has not started it.
        /// </summary>
        public static readonly Str str_stopped = Str.create("stopped");
        public static readonly Str str_bagResult = Str.create("bagResult");
        public static readonly Str str_green = Str.create("green");
        public static readonly Str str_red = Str.create("red");
        public static readonly Str str_blue = Str.create("blue");
        public static readonly Str str_idle0 = Str.create("idle0");
        public static readonly Str str_IsTutorialActive = Str.create("IsTutorialActive");
        public static readonly Str str_smallSelector = Str.create("smallSelector");
        public static readonly Str str_bigSelector = Str.create("bigSelector");
        public static readonly Str str_spawn_item = Str.create("spawn_item");
        public static readonly Str str_itemProduction = Str.create("itemProduction");
        public static readonly Str str_owner = Str.create("owner");
        public static readonly Str str_spawn_character = Str.create("spawn_character");
        public static readonly Str str_ownerspawn = Str.create("ownerspawn");
        public static readonly Str str_onTriggerEvent = Str.create("onTriggerEvent");
        public static readonly Str str_selectorSmallMAName = Str.create("selectorSmall");
        public static readonly Str str_selectorMAName = Str.create("selector");
        /// <summary>
        /// ActionBase.create builds an action whose "type" equals this id as a CreateObjectAction;
        /// an action of any other type becomes a plain ActionBase.
        /// </summary>
        public static readonly Str str_createObject = Str.create("createObject");
        public static readonly Str str_blocker = Str.create("blocker");
        public static readonly Str str_pathFollowing = Str.create("pathFollowing");
        public static readonly Str str_actionsAtPlace = Str.create("actionsAtPlace");
        public static readonly Str str_worker = Str.create("worker");
    }
}
