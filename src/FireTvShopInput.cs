/*
 * Drives a ShopBehaviour from FireTvInput events while this component is enabled. Enabling it
 * blocks player movement through the static PlayerController flag and subscribes to three events;
 * disabling it unsubscribes them and lifts the block. Left and Right step an index through the
 * shop's items and select each one by clicking its Button, while Back and PointerUp both close the
 * shop.
 */
using TelriRen;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ShopBehaviour))]
public class FireTvShopInput : MonoBehaviour
{
    private ShopBehaviour _shop;

    private void Awake()
    {
        _shop = GetComponent<ShopBehaviour>();
    }

    /// <summary>
    /// Static, so every instance shares one position, and it is kept between openings of the shop.
    /// </summary>
    private static int _index = 0;
    
    private void OnEnable()
    {
        PlayerController.ALLOW_INPUT = false;
        FireTvInput.Back += OnBack;
        FireTvInput.Arrow += OnArrow;
        FireTvInput.PointerUp += OnPointerUp;
    }

    private void OnDisable()
    {
        FireTvInput.Back -= OnBack;
        FireTvInput.Arrow -= OnArrow;
        FireTvInput.PointerUp -= OnPointerUp;
        
        // Player input returns half a second after the shop closes, not at once.
        LeanTween.delayedCall(0.5f, () => PlayerController.ALLOW_INPUT = true);
    }

    private void OnArrow(Vector2 obj)
    {
        // In the shop, so we dont want to move the player
        if (obj == FireTvInput.Left)
        {
            if (_index != 0)
                SelectFromIndex(--_index);
        }
        else if (obj == FireTvInput.Right)
        {
            // Keeps the index at or below the last item, just as the Left branch keeps it at or
            // above zero.
            if (_index != _shop.Items.Length -1 )
                SelectFromIndex(++_index);
        }
    }

    private void SelectFromIndex(int index)
    {
        _shop.Items[index].GetComponent<Button>().onClick.Invoke();
    }
    
    private void OnBack()
    {
        _shop.OnClose();
    }

    private void OnPointerUp()
    {
        _shop.OnClose();
    }
}
