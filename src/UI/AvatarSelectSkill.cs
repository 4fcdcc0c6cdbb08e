/*
 * Holds inspector references for three skill slots, each a root object with a name Text and a
 * description Text. It has no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI {
    public class AvatarSelectSkill : EngineBehaviour {
        public GameObject Skill0;
        public GameObject Skill1;
        public GameObject Skill2;
        public Text SkillName0;
        public Text SkillName1;
        public Text SkillName2;
        public Text SkillText0;
        public Text SkillText1;
        public Text SkillText2;

        void Awake()
        {
        }
    }
}
