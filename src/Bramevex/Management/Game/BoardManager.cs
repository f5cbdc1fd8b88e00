using UnityEngine;

namespace Bramevex.Management.Game
{
    /// <summary>
    /// Builds the boardSize x boardSize squares at Start (cell x,y at world x,y) and draws the
    /// dots and the winning line in the owner's colour (slot 0 colorA, slot 1 colorB).
    /// </summary>
    public class BoardManager : MonoBehaviour
    {
        public static int boardSize = 20;
        public static BoardManager Instance;

        /// <summary>
        /// Inactive prefabs: a Square with a SpriteRenderer, a SpriteRenderer dot and a LineBoard
        /// with its LineRenderer.
        /// </summary>
        public GameObject squarePrefab;
        public GameObject dotPrefab;
        public GameObject linePrefab;

        void Awake()
        {
            Instance = this;
        }

        void Start()
        {
            for (int x = 0; x < boardSize; x++)
            {
                for (int y = 0; y < boardSize; y++)
                {
                    GameObject sq = Spawn(squarePrefab, "sq_" + x + "_" + y, new Vector3(x, y, 0));
                    sq.GetComponent<Square>().pos = new Vector2(x, y);
                }
            }
        }

        public void placeDotOnBoard(int owner, Vector2 cell)
        {
            Spawn(dotPrefab, "dot_" + cell.x + "_" + cell.y, new Vector3(cell.x, cell.y, 0)).GetComponent<SpriteRenderer>().color = OwnerColor(owner);
        }

        public void placeLineOnBoard(int owner, Vector2 a, Vector2 b)
        {
            GameObject line = Spawn(linePrefab, "line", Vector3.zero);
            line.GetComponent<LineRenderer>().startColor = line.GetComponent<LineRenderer>().endColor = OwnerColor(owner);
            line.GetComponent<LineBoard>().draw(a, b, Game.z_index);
        }

        GameManager Game
        {
            get { return BindingManager.Instance.game ? BindingManager.Instance.game : FindObjectOfType<GameManager>(); }
        }

        Color OwnerColor(int owner)
        {
            return owner == 0 ? Game.colorA : Game.colorB;
        }

        GameObject Spawn(GameObject prefab, string name, Vector3 position)
        {
            GameObject go = Instantiate(prefab, transform);
            go.name = name;
            go.transform.position = position;
            go.SetActive(true);
            return go;
        }
    }
}
