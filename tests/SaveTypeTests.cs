using Xunit;

/// <summary>
/// The save types GameSerializer registers in ES2TypeManager.
/// </summary>
public class SaveTypeTests : GameWorld
{
    [Fact]
    public void AnOrderOnTheBoardIsWrittenThroughItsSaveTypeAndReadBackByTheSerializer()
    {
        StartGame();
        Assert.True(HostScene.RunUntilIntroEnds(HostScene.MaxIntroSeconds));
        OrdersBoard board = GameController.ordersBoard;
        OrderSlot slot = board.GetOrderSlots()[0];
        // As OrdersBoard.PopulateOrders fills a slot, without a road (the host's map has none).
        Order order = OrdersGenerator.GenerateTruckOrder(1, 5);
        slot.ApplyOrder(order);

        // The controllers block of GameSerializer.Save with the board as its one controller, in the
        // plain file GameSerializer.TryReadControllerState reads.
        string path = GameSerializer.DefaultSaveData().controllersDataPath;
        using (ES2Writer writer = ES2Writer.Create(GameSerializer.CreateSettings(path, ES2Settings.SaveLocation.File)))
        {
            writer.Write(Utils.GetCurrentStateVersion());
            writer.Write(1);
            writer.Write(Utils.StableHash(typeof(OrdersBoard).Name));
            board.WriteState(writer);
            writer.Save();
        }
        slot.RemoveOrder();
        Assert.Null(slot.order);

        Assert.True(GameSerializer.instance.TryReadControllerState());
        Assert.NotSame(order, slot.order);
        Assert.Equal(order, slot.order);
        Assert.Empty(board.GetOrderSlots().FindAll(s => s != slot && s.order != null));
    }
}
