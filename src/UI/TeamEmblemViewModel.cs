/*
 * Plain data holder for one emblem row: the emblem data plus the selected and new flags.
 */
namespace UI {
public class TeamEmblemViewModel {
    public Machikoro.TeamEmblemData Data;
    public bool IsSelect;
    public bool IsNew;
}

}
