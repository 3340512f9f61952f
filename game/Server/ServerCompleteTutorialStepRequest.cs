/*
 * Request reporting one tutorial step as done; the step is given by tutorial_step_id inside data,
 * which sits inside item.
 */
using System;
using JetBrains.Annotations;
namespace Server
{
    [Serializable]
    public class ServerCompleteTutorialStepRequest : ServerBaseRequest
    {
        public ServerCompleteTutorialStepRequestItem item;
    }

    [Serializable]
    public class ServerCompleteTutorialStepRequestItem : ServerActionBaseRequest
    {
        public ServerCompleteTutorialStepRequestData data;
    }

    [Serializable]
    public class ServerCompleteTutorialStepRequestData
    {
        public int tutorial_step_id;
    }
}
