MODULE ArcWeld
    PERS tooldata tWeldGun := [TRUE,[[0,0,350],[0.92388,0,0.382683,0]],[3,[0,0,120],[1,0,0,0],0,0,0]];
    PERS wobjdata wFixture := [FALSE,TRUE,"",[[1000,0,300],[1,0,0,0]],[[0,0,0],[1,0,0,0]]];
    PERS seamdata sm1 := [0.5,0.5,[5,0,24,120,0,0,0,0,0],0.5];
    PERS welddata wd1 := [10,0,[0,0,24,120,0,0,0,0,0],[0,0,0,0,0,0,0,0,0]];
    ! a part names its routine, as module:routine or routine
    PERS partdata part1 := ["ArcWeld:Weld_Part1","Bracket, left side",1];
    PERS partdata part2 := ["Weld_Part2","Bracket, right side",1];
    PERS string seamNameB := "Seam_B";
    PERS robtarget pApproach := [[0,0,200],[0,0,1,0],[0,0,0,0],[9E+09,9E+09,9E+09,9E+09,9E+09,9E+09]];
    PERS robtarget pSeamA10 := [[0,0,0],[0,0,1,0],[0,0,0,0],[9E+09,9E+09,9E+09,9E+09,9E+09,9E+09]];
    PERS robtarget pSeamA20 := [[100,0,0],[0,0,1,0],[0,0,0,0],[9E+09,9E+09,9E+09,9E+09,9E+09,9E+09]];
    PERS robtarget pSeamA30 := [[200,0,0],[0,0,1,0],[0,0,0,0],[9E+09,9E+09,9E+09,9E+09,9E+09,9E+09]];
    PERS robtarget pSeamB10 := [[200,50,0],[0,0,1,0],[0,0,0,0],[9E+09,9E+09,9E+09,9E+09,9E+09,9E+09]];
    PERS robtarget pSeamB20 := [[200,150,0],[0,0,1,0],[0,0,0,0],[9E+09,9E+09,9E+09,9E+09,9E+09,9E+09]];
    PERS robtarget pCorner10 := [[0,150,0],[0,0,1,0],[0,0,0,0],[9E+09,9E+09,9E+09,9E+09,9E+09,9E+09]];
    PERS robtarget pCorner20 := [[0,150,50],[0,0,1,0],[0,0,0,0],[9E+09,9E+09,9E+09,9E+09,9E+09,9E+09]];
    PERS robtarget pPart2A := [[0,-150,0],[0,0,1,0],[0,0,0,0],[9E+09,9E+09,9E+09,9E+09,9E+09,9E+09]];
    PERS robtarget pPart2B := [[100,-150,0],[0,0,1,0],[0,0,0,0],[9E+09,9E+09,9E+09,9E+09,9E+09,9E+09]];

    PROC Weld_Part1()
        MoveJ pApproach, v1000, z50, tWeldGun\WObj:=wFixture;
        ArcLStart pSeamA10, v100, sm1, wd1, fine, tWeldGun\WObj:=wFixture\SeamName:="Seam_A";
        ArcL pSeamA20, v100, sm1, wd1, z1, tWeldGun\WObj:=wFixture;
        ArcLEnd pSeamA30, v100, sm1, wd1, fine, tWeldGun\WObj:=wFixture;
        ArcLStart pSeamB10, v100, sm1, wd1, fine, tWeldGun\WObj:=wFixture\SeamName:=seamNameB;
        ArcLEnd pSeamB20, v100, sm1, wd1, fine, tWeldGun\WObj:=wFixture;
        Weld_Corner;
        MoveJ pApproach, v1000, z50, tWeldGun\WObj:=wFixture;
    ENDPROC

    PROC Weld_Corner()
        ArcLStart pCorner10, v100, sm1, wd1, fine, tWeldGun\WObj:=wFixture\SeamName:="Corner";
        ArcLEnd pCorner20, v100, sm1, wd1, fine, tWeldGun\WObj:=wFixture;
    ENDPROC

    PROC Weld_Part2()
        ArcLStart pPart2A, v100, sm1, wd1, fine, tWeldGun\WObj:=wFixture\SeamName:="Seam_C";
        ArcLEnd pPart2B, v100, sm1, wd1, fine, tWeldGun\WObj:=wFixture;
    ENDPROC
ENDMODULE
