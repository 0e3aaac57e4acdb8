/*
 * Drives one round of play as a four-stage cycle, Step1 to Step4 and back to Step1. Only the
 * current stage is updated and drawn each frame. A stage signals completion through its IsEnd
 * flag. The flow then moves on and sets the next stage's IsEnd to false, and for the stages shown
 * that setter is what starts their work, such as starting a timer or sending data. Nothing runs
 * until Start is called, because the flow begins in State_Ready.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using GameDemo;

namespace GameDemo
{
    class GameFlow
    {
        /// <summary>
        /// State_Ready is the idle state before Start, and each step value maps to one of the four
        /// stage objects.
        /// </summary>
        public enum GameFlowState
        {
            State_Ready = 0,
            State_Step1 = 1,
            State_Step2 = 2,
            State_Step3 = 3,
            State_Step4 = 4
        }
        public MainGame parentGame;
        public GameFlowState nStatus;
        Step1 step1;
        Step2 step2;
        Step3 step3;
        Step4 step4;

        /// <summary>
        /// Starts true, so the flow reads as ended until Start clears it.
        /// </summary>
        private bool bEnd = true;
        public bool IsEnd
        {
            get { return bEnd; }
        }
        public GameFlow(MainGame parentGame)
        {
            this.parentGame = parentGame;
            nStatus = GameFlowState.State_Ready;
            step1 = new Step1(this);
            step2 = new Step2(this);
            step3 = new Step3(this);
            step4 = new Step4(this);
        }
        /// <summary>
        /// A switch happens on the frame the current stage already reports ended, so the next stage
        /// is armed but not updated until the following frame. After Step4 the cycle returns to
        /// Step1 rather than stopping.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            if (GameFlowState.State_Ready == nStatus)
                return;
            else if (GameFlowState.State_Step1 == nStatus)
            {
                if (step1.IsEnd)
                {
                    nStatus = GameFlowState.State_Step2;
                    step2.IsEnd = false;
                }
                else
                {
                    step1.Update(gameTime);
                }
            }
            else if (GameFlowState.State_Step2 == nStatus)
            {
                if (step2.IsEnd)
                {
                    nStatus = GameFlowState.State_Step3;
                    step3.IsEnd = false;
                }
                else
                {
                    step2.Update(gameTime);
                }
            }
            else if (GameFlowState.State_Step3 == nStatus)
            {
                if (step3.IsEnd)
                {
                    nStatus = GameFlowState.State_Step4;
                    step4.IsEnd = false;
                }
                else
                {
                    step3.Update(gameTime);
                }
            }
            else if (GameFlowState.State_Step4 == nStatus)
            { 
                if(step4.IsEnd)
                {
                    nStatus = GameFlowState.State_Step1;
                    step1.IsEnd = false;
                }
                else
                {
                    step4.Update(gameTime);
                }
            }
        }
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (GameFlowState.State_Ready == nStatus)
                return;
            else if (GameFlowState.State_Step1 == nStatus)
            {
                step1.Draw(gameTime, spriteBatch);
            }
            else if (GameFlowState.State_Step2 == nStatus)
            {
                step2.Draw(gameTime, spriteBatch);
            }
            else if (GameFlowState.State_Step3 == nStatus)
            {
                step3.Draw(gameTime, spriteBatch);
            }
            else if (GameFlowState.State_Step4 == nStatus)
            {
                step4.Draw(gameTime, spriteBatch);
            }
        }
        /// <summary>
        /// Arms Step1 by clearing its IsEnd after leaving State_Ready.
        /// </summary>
        public void Start()
        {
            bEnd = false;
            nStatus = GameFlowState.State_Step1;
            step1.IsEnd = false;
        }      
    }
}
