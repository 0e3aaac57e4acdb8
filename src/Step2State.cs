/*
 * Step 2 has three states: idle, or a build or action card chosen.
 */
namespace GameDemo
{
    enum Step2State
    {
        Idle,
        BuildCardChosen,
        ActionCardChosen
    }
}
