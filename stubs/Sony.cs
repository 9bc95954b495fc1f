// Stand-in for the console vendor's network platform plugin (Sony.NP): only the trophy GameInfo type the
// scripts name; it holds nothing, as no trophy service is reached from here.
namespace Sony.NP.Trophies
{
    public class GameInfo { }
}
