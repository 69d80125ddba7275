// The title screen, the world carousel and the intro: the managers, states and views the "Title" and "Intro" scenes hold.
using UnityEngine;

namespace Host
{
    public static class TitleFlow
    {
        // Adds the title flow's managers and states under the kept "Managers" object and sets the first state.
        public static void Build(Transform managers, Transform states)
        {
        }

        public static void BuildIntro()
        {
        }
    }
}
