using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameDemo
{
    enum CardType
    {
        ForestCard,
        ManufacturingCard,
        PowerStationCard,
        BuyLandCard,
        SupportCard,
        ResourceTransferCard
    }

    /// <summary>
    /// A build or action card placed on the map; index is its kind in GlobalInfo.texture_card.
    /// </summary>
    class Card
    {
        public Vector2 position;
        public CardType cardType;
        public int index;
        public Attribute BuildCardAttribute = new Attribute();
        private Texture2D texture;

        public Card(Texture2D texture, CardType cardType, int index)
        {
            this.texture = texture;
            this.cardType = cardType;
            this.index = index;
            //each build card raises one value of its land
            if (cardType == CardType.ForestCard)
                BuildCardAttribute.Ecology = 1;
            else if (cardType == CardType.ManufacturingCard)
                BuildCardAttribute.Economy = 1;
            else if (cardType == CardType.PowerStationCard)
                BuildCardAttribute.Energy = 1;
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Drawn at the size it had while it followed the mouse.
            spriteBatch.Draw(texture, position, null, Color.White, 0, Vector2.Zero, 0.7f, SpriteEffects.None, 0);
        }

        /// <summary>
        /// 12 bytes: the kind, then the position's X and Y.
        /// </summary>
        public byte[] GetBytes()
        {
            byte[] bytes = new byte[12];
            BitConverter.GetBytes(index).CopyTo(bytes, 0);
            BitConverter.GetBytes(position.X).CopyTo(bytes, 4);
            BitConverter.GetBytes(position.Y).CopyTo(bytes, 8);
            return bytes;
        }

        public static Card FromBytes(byte[] bytes, int index)
        {
            int nCard = BitConverter.ToInt32(bytes, index);
            Card card = new Card(GlobalInfo.texture_card[nCard], (CardType)nCard, nCard);
            card.position = new Vector2(BitConverter.ToSingle(bytes, index + 4), BitConverter.ToSingle(bytes, index + 8));
            return card;
        }
    }
}
