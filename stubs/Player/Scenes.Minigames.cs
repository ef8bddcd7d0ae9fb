// The minigame scenes: CleanMinigame (scratch the dirt), FindMinigame (drag items out) and the puzzles.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GamePlayer
{
    public static partial class Scenes
    {
        const int CleanLayer = 8;

        static void CleanMinigame()
        {
            var cmg = Kit.Make<CleanMinigameController>("CleanMinigameController");
            cmg._CMGCamera = Kit.Make<Camera>("Camera");
            cmg.alphaTexture = new Texture2D(64, 64);
            cmg.clean_layer_mask = 1 << CleanLayer;
            cmg.bg = Kit.Make<Renderer>("Background");
            cmg.item = Kit.Make<SpriteRenderer>("Evidence");
            cmg.fg = Kit.Make<Renderer>("Dirt");
            cmg.fg.gameObject.layer = CleanLayer;
            cmg.fg.gameObject.AddComponent<BoxCollider>();
            foreach (var r in new Renderer[] { cmg.bg, cmg.item, cmg.fg })
            {
                r.transform.position = new Vector3(960, 540, r == cmg.bg ? 2 : r == cmg.item ? 1 : 0);
                r.transform.localScale = new Vector3(1920, 1080, 1);
            }
            cmg.item.transform.localScale = Vector3.one;
            var canvas = MinigameCanvas();
            cmg.winFX = Kit.Obj("WinFX", canvas, false);
            cmg.gameTimerView = TimerView(canvas);
        }

        static void FindMinigame()
        {
            var view = Kit.Make<FMGView>("FMGView");
            var canvas = MinigameCanvas();
            view.canvas = (RectTransform)canvas.transform;
            view.bg = Kit.Picture("Background", canvas);
            view.evidence = Kit.Picture("Evidence", canvas);
            view.itemsAnchor = Kit.Obj("Items", canvas).transform;
            view.itemsAnchor.localPosition = new Vector3(-960, -540, 0);
            view.timerView = TimerView(canvas);
            view.winFX = Kit.Obj("WinFX", canvas, false);
            var item = Kit.Picture("Item", Kit.Obj("Prefabs", null, false).transform);
            item.gameObject.AddComponent<FMGItemController>();
            item.gameObject.AddComponent<EndDragTrigger>();
            view.itemPrefab = item.gameObject;
        }

        static readonly string[] PuzzleScenes = { "Puzzle_01" };

        static void Puzzle(string name)
        {
            var puzzle = Kit.Make<PuzzleController>("PuzzleController");
            var canvas = MinigameCanvas();
            puzzle.timerView = TimerView(canvas);
            puzzle.winFX = Kit.Obj("WinFX", canvas, false);
            for (int i = 0; i < 4; i++)
            {
                var target = Kit.Make<PuzzlePieceTarget>("Target" + (i + 1), canvas);
                target.id = "piece_" + (i + 1);
                target.gameObject.AddComponent<Image>();
                target.transform.localPosition = new Vector3(300 + 200 * (i % 2), 100 - 200 * (i / 2), 0);
                ((RectTransform)target.transform).sizeDelta = new Vector2(200, 200);
            }
            for (int i = 0; i < 4; i++)
            {
                var piece = Kit.Picture("Piece" + (i + 1), canvas);
                piece.gameObject.AddComponent<PuzzlePiece>().id = "piece_" + (i + 1);
                piece.transform.localPosition = new Vector3(-700 + 250 * i, i % 2 == 0 ? -350 : 350, 0);
                ((RectTransform)piece.transform).sizeDelta = new Vector2(200, 200);
            }
        }

        /// <summary>A full-screen 1920x1080 canvas centred on the screen.</summary>
        static Canvas MinigameCanvas()
        {
            var canvas = Kit.Make<Canvas>("Canvas");
            canvas.transform.position = new Vector3(960, 540, 0);
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(1920, 1080);
            return canvas;
        }

        static MinigameTimerView TimerView(Component parent)
        {
            var timer = Kit.Make<MinigameTimerView>("Timer", parent);
            timer.bar = Kit.Picture("Bar", timer);
            timer.time = Kit.Label("Time", timer);
            return timer;
        }
    }

    /// <summary>The item prefab's end-drag event bound to FMGItemController.OnDrop; names the item after its sprite.</summary>
    public class EndDragTrigger : MonoBehaviour, IEndDragHandler
    {
        void Start()
        {
            var image = GetComponent<Image>();
            if (image.sprite != null) name = image.sprite.name;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            var item = GetComponent<FMGItemController>();
            if (item != null) item.OnDrop();
        }
    }
}
