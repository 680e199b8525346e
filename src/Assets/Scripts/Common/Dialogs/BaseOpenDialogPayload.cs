/*
 * Settings for one dialog request: the prefab name, the queue priority, whether it bypasses
 * duplicate filtering, whether it is destroyed or kept hidden on close, and whether it blocks
 * input. It also carries a promise. Calling PromiseResolver completes CompletionPromise for anyone
 * waiting on the dialog.
 */
namespace Assets.Scripts.Common.Dialogs
{
    using RSG;

    using System;

    public abstract class BaseOpenDialogPayload
    {
        protected BaseOpenDialogPayload(string dialogPrefabName, DialogPriority priority, bool isForceQueue = false, bool isDestroyable = true, bool blockRaycast = true)
        {
            this.IsForceQueue = isForceQueue;
            this.DialogPrefabName = dialogPrefabName;
            this.Priority = priority;
            this.IsDestroyable = isDestroyable;
            this.BlockRaycast = blockRaycast;

            // RSG runs the executor at once, so PromiseResolver is set before the constructor
            // returns.
            this.CompletionPromise = new Promise<object>((resolve, reject) => this.PromiseResolver = resolve);
        }

        public bool IsForceQueue { get; private set; }

        public string DialogPrefabName { get; private set; }

        public DialogPriority Priority { get; private set; }

        public bool IsDestroyable { get; private set; }

        public bool BlockRaycast { get; private set; }

        public IPromise<object> CompletionPromise { get; private set; }

        public Action<object> PromiseResolver { get; private set; }
    }
}
