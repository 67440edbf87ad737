// Stand-in for the third-person controller asset's AnimationData: an animator state's name and the
// time the cross-fade into it takes, as the abilities name their states.
namespace MelraTo.ThirdPersonSystem
{
    public class AnimationData
    {
        public string name;

        /// <summary>The cross-fade into the state, in seconds.</summary>
        internal readonly float transition;

        public AnimationData(string name, float transition)
        {
            this.name = name;
            this.transition = transition;
        }
    }
}
