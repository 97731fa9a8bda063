/*
 * Board layout asset: a width-by-depth grid of cells stored row by row in a flat array, where each
 * cell has a type and an initial controlling player (None by default).
 */
using System;
using Pelsara.Mirage.Configs.Players;
using UnityEngine;

namespace Pelsara.Mirage.Configs.Board {
    
    [Serializable]
    public class FieldCellData {
        [SerializeField]
        private CellType cellType;
        [SerializeField]
        private PlayerType initialController = PlayerType.None;
        
        public CellType CellType => cellType;
        public PlayerType InitialController => initialController;
    }

    [CreateAssetMenu(fileName = "new FieldData", menuName = "Mirage/FieldData", order = 1)]
    public class FieldData : ScriptableObject {
        [SerializeField]
        private int fieldWidth = 6;
        [SerializeField]
        private int fieldDepth = 6;
        [SerializeField]
        private FieldCellData[] cellData = new FieldCellData[36];

        public int FieldWidth => fieldWidth;
        public int FieldDepth => fieldDepth;

        public FieldCellData GetCell(IntVector2 coordinates) {
            // Row-major index y * width + x; for example, (2, 3) on a 6-wide field gives 3 * 6 + 2
            // = 20.
            return this.GetCell(coordinates.y * this.fieldWidth + coordinates.x);
        }

        public FieldCellData GetCell(int index) {
            // Indexes outside the array return null instead of throwing.
            if (index < 0 || index >= cellData.Length) {
                return null;
            }
            return cellData[index];
        }
    }
}
